// Part of the stand-in for WMI's System.Management (see ManagementScope.cs).
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// One WMI object; its properties are read by name.
    /// </summary>
    public class ManagementObject
    {
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
            internal set { properties[propertyName] = value; }
        }
    }
}
