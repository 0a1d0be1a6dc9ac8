/*
 * Runs the service on its fixed port 8084 the way mono-service does. The first test points
 * ServiceBase's internal RunService field at Register, so running the executable's entry point
 * records the services passed to ServiceBase.Run. It then calls the protected OnStart and OnStop
 * through reflection. The second test starts the real mono-service process with 8084 already taken
 * and checks that the process exits and logs the failure.
 */
using NortaRenPrinterServise;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Xunit;

namespace NortaRen.Tests
{
    /// <summary>
    /// The service on its own port 8084, started and stopped the way mono-service does it.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Set by Register when the entry point calls ServiceBase.Run through the hooked field.
        /// </summary>
        private static ServiceBase[] registered;

        private static void Register(ServiceBase[] services)
        {
            registered = services;
        }

        private static void Call(ServiceBase service, string method, object[] args)
        {
            // OnStart and OnStop are protected, hence the NonPublic lookup.
            service.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        [Fact]
        public void ServiceAnswersOn8084AndOneStopEndsIt()
        {
            // mono-service hands ServiceBase.Run this callback, then runs the exe's Main.
            var runService = typeof(ServiceBase).GetField("RunService", BindingFlags.Static | BindingFlags.NonPublic);
            runService.SetValue(null, Delegate.CreateDelegate(runService.FieldType, typeof(ServiceTests).GetMethod(nameof(Register), BindingFlags.Static | BindingFlags.NonPublic)));
            typeof(Service1).Assembly.EntryPoint.Invoke(null, null);
            var service = Assert.IsType<Service1>(Assert.Single(registered));

            Call(service, "OnStart", new object[] { new string[0] });
            int status = 0;
            // Up to 100 attempts, sleeping 100 ms after each refused connection, so the listener
            // gets about ten seconds to come up.
            for (int i = 0; status == 0 && i < 100; i++)
            {
                try { status = Http.Send(8084, "Getprinters", "https://kiosk.shop.example", null).Status; }
                catch (WebException) { Thread.Sleep(100); }
            }
            Assert.Equal(200, status);

            // OnStop runs on its own thread so that a stop which never returns fails the test at
            // the 10-second Join instead of hanging it.
            var stop = new Thread(() => Call(service, "OnStop", null));
            stop.Start();
            Assert.True(stop.Join(10000), "the stop did not return");
            // Once stopped, nothing may accept connections on 8084.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 8084));
        }

        [Fact]
        public void ServiceEndsWhenItsPortIsTaken()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var taken = new TcpListener(IPAddress.Loopback, 8084);
            taken.Start();
            try
            {
                // --no-daemon keeps the service in this process, so WaitForExit sees it end; the
                // lock file sits beside the temporary folder.
                var start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + folder + ".lock NortaRenPrinterServise.exe")
                    { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
                // The event log is written as files under the folder, which the log check reads.
                start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + folder;
                using (var process = Process.Start(start))
                {
                    bool ended = process.WaitForExit(20000);
                    if (!ended)
                        process.Kill();
                    Assert.True(ended, "the service kept running without its port");
                }
                string log = string.Join("\n", Array.ConvertAll(Directory.GetFiles(folder, "*.log", SearchOption.AllDirectories), File.ReadAllText));
                Assert.Contains("Servise Disconnect : Difficulty listening to the connection", log);
            }
            finally
            {
                taken.Stop();
                File.Delete(folder + ".lock");
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
