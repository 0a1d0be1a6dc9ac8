/*
 * Print outcome serialized back as JSON, echoing the request's IdRequest with a status.
 */
using NortaRen.Enum;

namespace NortaRen.Model
{
   public class ResultPrintModel
    {
        public int IdRequest { get; set; }
        public ResultStatusTypeEnum ResultStatusType { get; set; }
        public string ResultData { get; set; }
    }
}
