/*
 * Selects whether a print request carries a base64 image or text to render.
 */
namespace NortaRen.Enum
{
    public enum CommandTypeEnum
    {
        PrintImage,
        PrintText
    }
}
