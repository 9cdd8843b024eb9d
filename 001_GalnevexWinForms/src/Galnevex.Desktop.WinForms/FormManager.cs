using Galnevex.Library.Data;
using System;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    public partial class FormManager
    {
        static FormWindow lastFormWindow;
        static Type lastType;
        static FormMain formMain;

        public static void ShowInternal(Type type, FormWindow parentWindow)
        {
            if (lastType == type)
                return;

            parentWindow.SuspendLayout();

            FormWindow formWindow = CreateWindow(type);
            if (formWindow != null)
            {
                if (formWindow is FormBrowser)
                {
                    FormBrowser formBrowser = formWindow as FormBrowser;
                    if (formBrowser.Browser.Aborted)
                    {
                        FormMessageBox.Warning(formBrowser.Browser.AbortMessage);
                        formBrowser.Dispose();
                        parentWindow.ResumeLayout();
                        return;
                    }
                }

                formWindow.MdiParent = parentWindow;

                formWindow.ControlBox = false;
                formWindow.WindowState = FormWindowState.Minimized;
                formWindow.WindowState = FormWindowState.Maximized;
                formWindow.BringToFront();
                formWindow.Show();

                if (formWindow is FormBrowser)
                    (formWindow as FormBrowser).AdjustDataGridViews();

                if (lastFormWindow != null)
                {
                    lastFormWindow.Close();

                    lastFormWindow.Dispose();
                    lastFormWindow = formWindow;
                }
                lastFormWindow = formWindow;
                lastType = type;
            }

            parentWindow.ResumeLayout();
            parentWindow.PerformLayout();
        }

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
                    (formWindow as FormEditor).Open();
                }
                else
                {
                    formWindow.ShowDialog();
                }
            }
        }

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
            if (sender is ToolStripMenuItem)
                option = (sender as ToolStripMenuItem).Tag as Option;
            else
            if (sender is ToolStripButton)
                option = (sender as ToolStripButton).Tag as Option;
            else
                return;

            if (option.Type != null)
            {
                if (option.OptionAction == OptionActions.ShowDialog)
                {
                    ShowExternal(option.Type);

                    if (option.Parent != null)
                        option.Parent.Open();

                    return;
                }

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

        public static void MenuStripOpened(ToolStripItemCollection toolStrips)
        {
            if (toolStrips == null)
                return;

            for (int i = 0; i < toolStrips.Count; i++)
            {
                if (toolStrips[i] is ToolStripMenuItem)
                {
                    ToolStripMenuItem tsmi = toolStrips[i] as ToolStripMenuItem;
                    if (tsmi.Tag is Option)
                    {
                        Option option = tsmi.Tag as Option;
                        tsmi.Text = option.Text;
                        tsmi.Checked = option.Check;
                        FormManager.MenuStripOpened(tsmi.DropDownItems);
                    }
                }
            }
        }

        public static void Reset()
        {
            lastType = null;
        }

        public static void ChangeDataBase(String fileName)
        {
            FormMain.Hide();
            DataBase.Close();
            DataBase.Open(fileName);
            FormMain.Restart();
            FormMain.OpenDefaultWindow();
            FormMain.Show();
        }
        public static FormMain FormMain { get => formMain; set => formMain = value; }
    }
}
