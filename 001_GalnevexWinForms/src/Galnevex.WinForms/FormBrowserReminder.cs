/*
 * A FormBrowser whose Browser is set to a new BrowserReminder on construction.
 */
using System.Windows.Forms;
using Galnevex.Library.Data;
namespace Galnevex.WinForms
{
    public class FormBrowserReminder: FormBrowser
    {
        public FormBrowserReminder()
        {
            Browser = new BrowserReminder();
        }
    }
}
