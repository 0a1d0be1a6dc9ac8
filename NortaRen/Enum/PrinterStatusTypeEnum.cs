/*
 * Printer state: Inactive if set to work offline, Active otherwise, NotFound when no name matches.
 */
namespace NortaRen.Enum
{
    public enum PrinterStatusTypeEnum
    {
        Inactive,
        Active,
        NotFound
    }

}
