/*
 * Outcome codes returned per print request; each name's text also fills ResultData.
 */
namespace NortaRen.Enum
{
    public enum ResultStatusTypeEnum
    {
        UnknownError = 0,
        Printed = 1,
        PrintNotFound,
        UnknownPrinterFileType,
        ErrorPrinterDevice,
        PrinterDeviceOff
    }
}
