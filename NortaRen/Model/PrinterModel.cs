/*
 * One installed printer: its name, lowercased port name and derived availability status.
 */
using NortaRen.Enum;

namespace NortaRen.Model
{
    public class PrinterModel
    {
        public string PrinterName { get; set; }
        public string PortName { get; set; }
        public PrinterStatusTypeEnum PrinterStatus { get; set; }
    }
}
