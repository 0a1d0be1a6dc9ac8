/*
 * One log entry handed to the listener's SocetLog callback: a kind plus text.
 */
using NortaRen.Enum;

namespace NortaRen.Model
{
    public class HttpListenerLogModel
    {
        public HttpListenerLogTypeEnum LogType { get; set; }
        public string Description { get; set; }
    }
}
