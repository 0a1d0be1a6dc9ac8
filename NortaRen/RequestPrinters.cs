/*
 * Lists installed printers by querying the WMI Win32_Printer class and maps each to a
 * PrinterModel. Names containing pdf, fax, xps or office in any case are skipped, and a printer
 * marked WorkOffline is Inactive, otherwise Active. GetPrinters returns every remaining printer;
 * CheckStatusPrinter returns the first case-insensitive full-name match, or a NotFound model
 * carrying the requested name.
 */
using NortaRen.Enum;
using NortaRen.Model;
using System.Collections.Generic;

namespace NortaRen
{
    public class RequestPrinters
    {
        public RequestPrinters()
        {

        }
        public List<PrinterModel> GetPrinters()
        {
            // An empty name disables the name filter in getPrinter.
            return getPrinter("");
        }
        public PrinterModel CheckStatusPrinter(string printerName)
        {
            var p = getPrinter(printerName);
            if (p.Count == 0) // not found in printer scanner windows
                return new PrinterModel { PrinterName = printerName, PrinterStatus = PrinterStatusTypeEnum.NotFound };
            else
                return p[0];

        }

        #region private 
        private List<PrinterModel> getPrinter(string printerName)
        {
            List<PrinterModel> printers = new List<PrinterModel>();
            System.Management.ManagementScope scope = new System.Management.ManagementScope(@"\root\cimv2");
            scope.Connect();
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_Printer");

            foreach (System.Management.ManagementObject printer in searcher.Get())
            {
                string printerNameI = printer["Name"].ToString();
                // The port name is lowercased; the printer name keeps its original case.
                string printerPortName = printer["PortName"].ToString().ToLower();

                if (printerNameI.ToLower().IndexOf("pdf") >= 0 || printerNameI.ToLower().IndexOf("fax") >= 0 || printerNameI.ToLower().IndexOf("xps") >= 0 || printerNameI.ToLower().IndexOf("office") >= 0)
                { }
                else
                {
                    PrinterStatusTypeEnum printerStatus;
                    if (printer["WorkOffline"].ToString().ToLower().Equals("true"))
                    {
                        // printer is offline by user
                        printerStatus = PrinterStatusTypeEnum.Inactive;
                    }
                    else
                    {
                        printerStatus= PrinterStatusTypeEnum.Active;

                    }
                    // Matches the full name case-insensitively; a name containing pdf, fax, xps or
                    // office was skipped above, so asking for it yields NotFound.
                    if (printerName == "" || printer["Name"].ToString().ToLower() == printerName.ToLower())
                    {
                        printers.Add(new PrinterModel
                        {
                            PrinterName = printerNameI,
                            PortName = printerPortName,
                            PrinterStatus = printerStatus
                        });
                    }
                }
            }

            return printers;
        }

        #endregion

    }
}
