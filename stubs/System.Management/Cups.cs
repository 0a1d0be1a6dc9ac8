// Part of the stand-in for WMI's System.Management (see ManagementScope.cs): the calls into
// libcups, the client library of this machine's print spooler, that the stand-in answers from.
using System.Runtime.InteropServices;

namespace System.Management
{
    internal static class Cups
    {
        /// <summary>
        /// cups_dest_t: one queue, or one of its lpoptions instances, with its attributes as options.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Dest
        {
            public IntPtr name;
            public IntPtr instance;
            public int is_default;
            public int num_options;
            public IntPtr options;
        }

        [DllImport("libcups")]
        internal static extern int cupsGetDests(out IntPtr dests);

        [DllImport("libcups")]
        internal static extern void cupsFreeDests(int num_dests, IntPtr dests);

        [DllImport("libcups")]
        internal static extern IntPtr cupsGetOption(string name, int num_options, IntPtr options);

        [DllImport("libcups")]
        internal static extern IntPtr cupsServer();

        [DllImport("libcups")]
        internal static extern int ippPort();

        [DllImport("libcups")]
        internal static extern IntPtr httpConnect(IntPtr host, int port);

        [DllImport("libcups")]
        internal static extern void httpClose(IntPtr http);
    }
}
