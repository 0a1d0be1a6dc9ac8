using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace NortaRen.Console
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any exception, including a missing script at launch, ends the run silently and skips
            // the deletion.
            try
            {
                // Runs the script from the program's folder, which may differ from the working
                // folder checked below; Process.Start does not wait, so the script can still be
                // running during the later steps.
                var proc = System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "NortaRenPrinter.Servise.Install.bat");

                if (File.Exists(Directory.GetCurrentDirectory() + "\\NortaRenPrinter.Servise.Install.bat"))
                {
                    var file = Directory.GetCurrentDirectory() + "\\NortaRenPrinter.Servise.Install.bat";

                    var acl = Directory.GetAccessControl(file);
                    var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    // Grants full control to the well-known Everyone SID before the file is
                    // deleted.
                    acl.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));

                    Directory.SetAccessControl(file, acl);

                    File.Delete(Directory.GetCurrentDirectory() + "\\NortaRenPrinter.Servise.Install.bat");
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
