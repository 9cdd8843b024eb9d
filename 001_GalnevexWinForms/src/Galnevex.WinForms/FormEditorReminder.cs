/*
 * A FormEditor whose Editor property is set to a new EditorReminder when the form is constructed.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Galnevex.Library.Data;
namespace Galnevex.WinForms
{
    public class FormEditorReminder : FormEditor
    {
        public FormEditorReminder()
        {
            Editor = new EditorReminder();
        }
    }
}
