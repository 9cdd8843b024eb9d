using System.Windows.Forms;
using Galnevex.Library;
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
