/*
 * Switches the current directory to the executable's folder so relative paths resolve there. It
 * then turns on visual styles and runs FormMain over a new BudzetDomowy instance.
 */
using System;
using System.Windows.Forms;
using Galnevex.WinForms;

namespace Galnevex.BudzetDomowy.WinForms
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain(new Galnevex.BudzetDomowy.Data.BudzetDomowy()));
        }
    }
}
