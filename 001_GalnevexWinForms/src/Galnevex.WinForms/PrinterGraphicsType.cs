/*
 * Names two output targets for graphics: a preview or a printer.
 */
namespace Galnevex.WinForms
{
    public enum PrinterGraphicsType
    {
        Preview,
        Printer
    }
}
