/*
 * Implements IController for Windows Forms. Messages and questions go to FormMessageBox, an editor
 * is shown in a FormEditor, and a save path is asked for with a SaveFileDialog.
 */
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Warstwa graficzna biblioteki w Windows Forms: komunikaty, okna edytorów i okno zapisu pliku.
    /// </summary>
    public class WinFormsController : IController
    {
        public void Error(string message)
        {
            FormMessageBox.Error(message);
        }

        public void Information(string message)
        {
            FormMessageBox.Information(message);
        }

        public bool QuestionYesNo(string message)
        {
            return FormMessageBox.QuestionYesNo(message);
        }

        public void Open(Editor editor)
        {
            // The form is disposed as soon as Open returns.
            using (FormEditor formEditor = new FormEditor() { Editor = editor })
                formEditor.Open();
        }

        public string SaveFileBox(string title, string filter, string defaultExt, string fileName)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog() { Title = title, Filter = filter, DefaultExt = defaultExt, FileName = fileName })
            {
                // Any result other than OK, such as cancelling or closing the dialog, returns an
                // empty string, which means no file was chosen.
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                    return "";
                return saveFileDialog.FileName;
            }
        }
    }
}
