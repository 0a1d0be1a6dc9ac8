using System.ServiceProcess;

namespace NortaRenPrinterServise
{
    static class Program
    {
        /// <summary> 
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // The process hosts exactly one service; ServiceBase.Run blocks until the service
            // control manager stops it.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new  Service1()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
