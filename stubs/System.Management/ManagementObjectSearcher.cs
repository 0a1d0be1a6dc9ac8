// Part of the stand-in for WMI's System.Management (see ManagementScope.cs).
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace System.Management
{
    /// <summary>
    /// Answers "SELECT * FROM Win32_Printer" with the queues of the CUPS print spooler.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        /// <summary>
        /// One object a queue: Name is the queue's name, PortName its device URI, and WorkOffline
        /// is true for a disabled (stopped) queue. lpoptions instances are not queues of their own.
        /// </summary>
        public List<ManagementObject> Get()
        {
            if (!query.Trim().EndsWith("FROM Win32_Printer", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Only Win32_Printer is served by the CUPS stand-in: " + query);
            var printers = new List<ManagementObject>();
            IntPtr dests;
            int count = Cups.cupsGetDests(out dests);
            try
            {
                for (int i = 0; i < count; i++)
                {
                    var dest = (Cups.Dest)Marshal.PtrToStructure(dests + i * Marshal.SizeOf(typeof(Cups.Dest)), typeof(Cups.Dest));
                    if (dest.instance != IntPtr.Zero)
                        continue;
                    var printer = new ManagementObject();
                    printer["Name"] = Marshal.PtrToStringAnsi(dest.name);
                    printer["PortName"] = Marshal.PtrToStringAnsi(Cups.cupsGetOption("device-uri", dest.num_options, dest.options)) ?? "";
                    // printer-state 5 is IPP's "stopped", which cupsdisable sets.
                    printer["WorkOffline"] = Marshal.PtrToStringAnsi(Cups.cupsGetOption("printer-state", dest.num_options, dest.options)) == "5";
                    printers.Add(printer);
                }
            }
            finally
            {
                Cups.cupsFreeDests(count, dests);
            }
            return printers;
        }
    }
}
