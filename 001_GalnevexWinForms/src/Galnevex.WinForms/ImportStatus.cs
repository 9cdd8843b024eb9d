/*
 * Result codes for an import: imported, canceled or error; Imported is the default value.
 */
namespace Galnevex.WinForms
{
    public enum ImportStatus
    {
        Imported,
        Canceled,
        Error,
    }
}
