/*
 * Runs a Windows service that starts a socket manager on the loopback address, port 8084, and
 * writes each event the manager reports to the Windows Application event log. OnStart creates the
 * manager once and runs it, and OnStop sets the stopping flag before stopping it. The manager
 * reports events through the SocetLog callback, which logs them by type. A disconnect also stops
 * the service unless a stop is already under way.
 */
using NortaRen.Model;
using System;
using System.ComponentModel;
using System.Diagnostics;


using System.ServiceProcess;

namespace NortaRenPrinterServise
{
    public static class Log
    {
        public static void SaveLog(String Message)
        {
            // Each call opens and disposes its own handle to the Application log and writes one
            // Information entry under a fixed source name.
            using (EventLog eventLog = new EventLog("Application"))
            {
                eventLog.Source = "NortaRen Printer Servise";
                eventLog.WriteEntry($"Log NortaRen Printer : {Message}", EventLogEntryType.Information);
            }
        }
    }
    public class Service1 : ServiceBase
    {
        ManagementSocet managementSocet = null;
        bool stopping = false;
        private System.ComponentModel.IContainer components = null;
        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // The manager is only created when none exists, so a later start in the same process
            // runs the existing instance again.
            if (managementSocet == null) managementSocet = new ManagementSocet("127.0.0.1", 8084, new ManagementSocet.SocetLog(SocetLog));
            managementSocet.RunService();
        }
        protected override void OnStop()
        {
            // The flag is set before StopService is called, so that the Disconnect event
            // StopService reports finds it already true.
            stopping = true;
            managementSocet.StopService();
        }
        void SocetLog(HttpListenerLogModel data)
        {
            switch (data.LogType)
            {
                case NortaRen.Enum.HttpListenerLogTypeEnum.Connected:
                    Log.SaveLog($"Servise Connected : {data.Description}");
                    break;
                case NortaRen.Enum.HttpListenerLogTypeEnum.Disconnect:
                    Log.SaveLog($"Servise Disconnect : {data.Description}");
                    // A disconnect reported by the listener ends the whole service rather than
                    // leaving it running without a connection; the one that StopService reports
                    // while the service stops does not stop it again.
                    if (!stopping) this.Stop();
                    break;
                case NortaRen.Enum.HttpListenerLogTypeEnum.Log:
                    Log.SaveLog($"Servise : {data.Description}");
                    break;
                default:
                    break;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

         
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
           
        }
        #region
        public static String PathFile = "";
        #endregion
    }
}
