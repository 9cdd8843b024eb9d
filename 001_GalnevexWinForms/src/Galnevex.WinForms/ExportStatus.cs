namespace Galnevex.WinForms
{
    public enum ExportStatus
    {
        Exported,
        Unchanged = Exported,
        Canceled,
        Error,
        DiskFull,
    }
}
