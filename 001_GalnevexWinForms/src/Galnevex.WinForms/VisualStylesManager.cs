/*
 * Declares a static Apply method that accepts any control and returns without changing it.
 */
using Galnevex.Library.Data;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    public class VisualStylesManager
    {
        private void groupBox1_Paint(object sender, PaintEventArgs e)
        {

        }
        public static void Apply(Control control)
        {
        }
    }
}
