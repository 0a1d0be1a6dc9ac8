/*
 * JSON print request; PrinterData is a base64 image or text depending on CommandTypeEnum.
 */
using NortaRen.Enum;

namespace NortaRen.Model
{
   public class RequestModel
    {
        public int IdRequest { get; set; }
        public CommandTypeEnum CommandTypeEnum { get; set; }
        public string PrinterName { get; set; }
        public string PrinterData { get; set; }
    }
}
