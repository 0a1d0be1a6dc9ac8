/*
 * Tags log entries: Connected when listening starts, Disconnect on stop or failure, otherwise Log.
 */
namespace NortaRen.Enum
{
    public enum HttpListenerLogTypeEnum
    {
        Connected,
        Disconnect,
        Log 
    }
}
