/*
 * Builds forms for data types and shows each one in one of three ways: hosted inside the main
 * window, as a modal host dialog, or modally in choose mode so the user can pick a value. Static
 * fields remember the hosted window and its type, so a repeat request for the same type is ignored
 * until Reset. They also hold the main form, which is used for hosting and for switching
 * databases. Menu and toolbar clicks arrive at OptionClick, which reads the Option in the item's
 * Tag. It then shows a window, runs an editor action, or passes the click to the option's own
 * handler. Every path builds its form through CreateWindow.
 */
using Galnevex.Library.Data;
using System;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    public partial class FormController
    {
        /// <summary>
        /// The window currently hosted in FormMain; it is the one replaced when the next hosted
        /// window is shown.
        /// </summary>
        static FormWindow lastFormWindow;
        /// <summary>
        /// Type of the hosted window; ShowInternal ignores a request for this same type until Reset
        /// clears it.
        /// </summary>
        static Type lastType;
        static FormMain formMain;

        public static void ShowInternal(Type type, FormWindow parentWindow)
        {
            if (lastType == type)
                return;

            // Layout stays suspended while the hosted window is swapped, and each return path
            // after this point resumes it.
            parentWindow.SuspendLayout();

            FormWindow formWindow = CreateWindow(type);
            if (formWindow != null)
            {
                if (formWindow is FormBrowser)
                {
                    FormBrowser formBrowser = formWindow as FormBrowser;
                    // A browser that reports Aborted is not hosted. Its message is shown and the
                    // form disposed, so the previous hosted window stays in place.
                    if (formBrowser.Browser.Aborted)
                    {
                        FormMessageBox.Warning(formBrowser.Browser.AbortMessage);
                        formBrowser.Dispose();
                        parentWindow.ResumeLayout();
                        return;
                    }
                }

                // Editors open on their own and never become the hosted window, so lastType is
                // unchanged and the current view stays.
                if (formWindow is FormEditor)
                {
                    OpenEditor(formWindow as FormEditor);
                    parentWindow.ResumeLayout();
                    return;
                }

                // Grid views are adjusted only after the browser has been placed in the main
                // window.
                FormMain.ReplaceHostedWindow(lastFormWindow, formWindow);

                if (formWindow is FormBrowser)
                    (formWindow as FormBrowser).AdjustDataGridViews();

                lastFormWindow = formWindow;
                lastType = type;
            }

            parentWindow.ResumeLayout();
            parentWindow.PerformLayout();
        }

        /// <summary>
        /// Shows the window modally in a FormWindowHost, which is disposed when the dialog closes.
        /// Any menu strip is enabled and made visible first. Editors skip the host and open through
        /// OpenEditor.
        /// </summary>
        public static void ShowExternal(Type type)
        {
            FormWindow formWindow = CreateWindow(type);
            if (formWindow != null)
            {
                if (formWindow.MainMenuStrip != null)
                {
                    formWindow.MainMenuStrip.Enabled = true;
                    formWindow.MainMenuStrip.Visible = true;
                }
                if (formWindow is FormEditor)
                {
                    OpenEditor(formWindow as FormEditor);
                }
                else
                {
                    using (FormWindowHost formWindowHost = new FormWindowHost(formWindow))
                        formWindowHost.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Shows a browser or tree in choose mode as a modal dialog and returns the form with its
        /// DialogResult set, so the caller can read the choice. Returns null when no form matches
        /// the type.
        /// </summary>
        public static FormWindow ShowDictionary(Type type)
        {
            FormWindow formWindow = CreateWindow(type);
            if (formWindow != null)
            {
                if (formWindow is FormBrowser)
                {
                    (formWindow as FormBrowser).EnableChoose();
                }
                else
                if (formWindow is FormTree)
                {
                    (formWindow as FormTree).EnableChoose();
                }

                formWindow.DialogResult = formWindow.ShowDialog();
                return formWindow;
            }

            return null;
        }

        public static void OptionClick(Object sender, EventArgs e)
        {
            Option option;
            // Only menu items and toolbar buttons are handled, and other senders are ignored; the
            // Tag is read as an Option.
            if (sender is ToolStripMenuItem)
                option = (sender as ToolStripMenuItem).Tag as Option;
            else
            if (sender is ToolStripButton)
                option = (sender as ToolStripButton).Tag as Option;
            else
                return;

            // An option without a Type is passed to its own OnClick handler in the else branch.
            if (option.Type != null)
            {
                // Dialog options and non-editor types are shown modally. Afterwards the parent
                // view, if any, is reopened so it reflects changes made in the dialog.
                if (option.OptionAction == OptionActions.ShowDialog || !typeof(Editor).IsAssignableFrom(option.Type))
                {
                    ShowExternal(option.Type);

                    if (option.Parent != null)
                        option.Parent.Open();

                    return;
                }

                // From here the type is an Editor, so CreateWindow returns a FormEditor, and the
                // parent view becomes its owner. The action chooses which editor method runs; an
                // action not handled below creates the editor and does nothing more.
                FormEditor formEditor = CreateWindow(option.Type) as FormEditor;
                formEditor.Editor.OwnerView = option.Parent;
                if (option.OptionAction == OptionActions.Insert)
                {
                    formEditor.Insert();
                    return;
                }
                else
                if (option.OptionAction == OptionActions.InsertLink)
                {
                    formEditor.InsertLink(option.Parent.Id);
                    return;
                }
                else
                if (option.OptionAction == OptionActions.Edit)
                {
                    // Looks up an identity in the editor's table using a condition built from the
                    // parent's table name and id, then edits that row. The parent then saves and
                    // reopens to show the result.
                    long id = DataBase.SimpleSelect(DataFunctions.Identity(formEditor.Editor.TableName), formEditor.Editor.TableName, DataFunctions.WhereIdentity(option.Parent.TableName, option.Parent.Id)).ToLong();
                    formEditor.Update(id);

                    option.Parent.SaveData();
                    option.Parent.Open();
                    return;
                }
                else
                if (option.OptionAction == OptionActions.Open)
                {
                    formEditor.Open();
                    return;
                }

            }
            else
                option.OnClick(option, e);
        }

        /// <summary>
        /// Just before a menu opens, refreshes each item's text and check state from its Option
        /// tag, recursing into the sub-menus of Option-tagged items. Items without an Option tag
        /// and their children are left unchanged, and a null collection is ignored.
        /// </summary>
        public static void MenuStripOpened(ToolStripItemCollection toolStripItems)
        {
            if (toolStripItems == null)
                return;

            for (int i = 0; i < toolStripItems.Count; i++)
            {
                if (toolStripItems[i] is ToolStripMenuItem)
                {
                    ToolStripMenuItem toolStripMenuItem = toolStripItems[i] as ToolStripMenuItem;
                    if (toolStripMenuItem.Tag is Option)
                    {
                        Option option = toolStripMenuItem.Tag as Option;
                        toolStripMenuItem.Text = option.Text;
                        toolStripMenuItem.Checked = option.Check;
                        FormController.MenuStripOpened(toolStripMenuItem.DropDownItems);
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the remembered type, so the next ShowInternal with the same type builds a
        /// new window.
        /// </summary>
        public static void Reset()
        {
            lastType = null;
        }

        /// <summary>
        /// Hosted windows are closed before the old database is closed. The main form stays hidden
        /// until the new database is open and the default window has been opened.
        /// </summary>
        public static void ChangeDataBase(String fileName)
        {
            FormMain.Hide();
            FormMain.CloseHostedWindows();
            DataBase.Close();
            DataBase.Open(fileName);
            FormMain.Restart(false, true);
            FormMain.OpenDefaultWindow();
            FormMain.Show();
        }

        public static FormWindow CreateWindow(Type type)
        {
            if (type == null)
                return null;

            // Exact reminder types are checked first, so they get their dedicated forms even if
            // they would also match a general branch below. The others are created with Activator,
            // which needs a public parameterless constructor. A null or unmatched type gives null.
            if (type == typeof(BrowserReminder))
                return new FormBrowserReminder();

            if (type == typeof(EditorReminder))
                return new FormEditorReminder();

            if (typeof(Browser).IsAssignableFrom(type))
                return new FormBrowser() { Browser = Activator.CreateInstance(type) as Browser };

            if (typeof(Tree).IsAssignableFrom(type))
                return new FormTree() { Tree = Activator.CreateInstance(type) as Tree };

            if (typeof(Reports).IsAssignableFrom(type))
                return new FormReports() { Reports = Activator.CreateInstance(type) as Reports };

            if (typeof(Editor).IsAssignableFrom(type))
                return new FormEditor() { Editor = Activator.CreateInstance(type) as Editor };

            return null;
        }

        /// <summary>
        /// Walks up the Parent chain, starting with the control itself, and returns null if none of
        /// them is a FormWindow.
        /// </summary>
        public static FormWindow GetWindowParent(Control control)
        {
            while (control != null && !(control is FormWindow))
                control = control.Parent;

            return control as FormWindow;
        }

        private static void OpenEditor(FormEditor formEditor)
        {
            // Configuration editors are opened with Update(0), which edits record id 0, instead of
            // Open.
            if (formEditor.Editor is Configuration)
                formEditor.Update(0);
            else
                formEditor.Open();
        }
        public static FormMain FormMain { get => formMain; set => formMain = value; }
    }
}
