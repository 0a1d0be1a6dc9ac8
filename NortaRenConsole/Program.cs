/*
 * Runs an install batch script from the program's folder, waits for it to finish, then grants
 * everyone full control of the script file and deletes it. Any exception from these steps is
 * swallowed, so a failure ends the program silently.
 */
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
            try
            {
                // Runs the script from the program's folder, the same folder checked below, and
                // waits for it to end before the later steps delete it.
                var proc = System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "NortaRenPrinter.Servise.Install.bat");
                proc.WaitForExit();

                // If the script no longer exists after running, the permission and delete steps
                // are skipped.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "NortaRenPrinter.Servise.Install.bat"))
                {
                    var file = AppDomain.CurrentDomain.BaseDirectory + "NortaRenPrinter.Servise.Install.bat";

                    var acl = Directory.GetAccessControl(file);
                    // The world SID is the Everyone group, so the added rule applies to all users.
                    var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    acl.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));

                    Directory.SetAccessControl(file, acl);

                    File.Delete(file);
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
