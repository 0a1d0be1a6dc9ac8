// Stand-in for WMI's System.Management, which needs a Windows host (Mono's own throws
// NotImplementedException). It answers from this machine's print spooler, CUPS, through libcups,
// with only the members that NortaRen calls: ManagementScope(path).Connect(),
// ManagementObjectSearcher(query).Get() and each ManagementObject's "Name", "PortName" and
// "WorkOffline".
using System.IO;

namespace System.Management
{
    /// <summary>
    /// A WMI namespace such as \root\cimv2; the CUPS scheduler stands for it.
    /// </summary>
    public class ManagementScope
    {
        private string path;

        public ManagementScope(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Throws when the CUPS scheduler does not answer, as WMI's Connect does when its service
        /// is down.
        /// </summary>
        public void Connect()
        {
            IntPtr http = Cups.httpConnect(Cups.cupsServer(), Cups.ippPort());
            if (http == IntPtr.Zero)
                throw new IOException("Cannot connect to " + path + ": the print spooler (CUPS) does not answer");
            Cups.httpClose(http);
        }
    }
}
