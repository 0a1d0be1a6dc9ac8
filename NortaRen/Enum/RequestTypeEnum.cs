/*
 * Request kinds; each name's text is appended to the listener prefix to form a route URL.
 */
namespace NortaRen.Enum
{
    public enum RequestTypeEnum
    {
        Getprinters,
        PrintDocument
    }

}
