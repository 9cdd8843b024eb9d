/*
 * Result codes for an export: exported, canceled, error, or full disk.
 */
namespace Galnevex.WinForms
{
    public enum ExportStatus
    {
        Exported,
        Canceled,
        Error,
        DiskFull,
    }
}
