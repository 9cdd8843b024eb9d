/*
 * Shows standard message boxes captioned with Main.Subtitle, with a fixed icon and button set for
 * each method, so callers pass only the text.
 */
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    public static class FormMessageBox
    {
        public static void Information(string text)
        {
            MessageBox.Show(text, Main.Subtitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void Warning(string text)
        {
            MessageBox.Show(text, Main.Subtitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void Error(string text)
        {
            MessageBox.Show(text, Main.Subtitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static bool QuestionYesNo(string text)
        {
            // True only for Yes; any other dialog result counts as No.
            return MessageBox.Show(text, Main.Subtitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
