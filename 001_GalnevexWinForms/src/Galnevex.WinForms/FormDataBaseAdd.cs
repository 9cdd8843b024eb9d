/*
 * Dialog that asks for a database name, trims it, validates it with CheckName and then calls Save.
 * The dialog closes with OK only when Save returns true; otherwise it stays open with the text
 * kept. FormDataBaseRename overrides Save and reuses the protected label and text box.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Dodanie nowej bazy danych (firmy, profilu) jako kopii szablonu bazy.
    /// </summary>
    public class FormDataBaseAdd : Form
    {
        protected Label label;
        protected TextBox textBox;
        private Button buttonOk;
        private Button buttonCancel;

        public FormDataBaseAdd()
        {
            InitializeComponent();
            this.Text = "Dodawanie " + DataBaseManager.GetSingularDataName(2, true);
            this.label.Text = "Nazwa " + DataBaseManager.GetSingularDataName(2, true) + ":";
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            string name = this.textBox.Text.Trim();
            // CheckName returns an empty string when the name is acceptable; any other value is
            // shown as a warning.
            string message = CheckName(name);
            if (message != "")
            {
                FormMessageBox.Warning(message);
                this.textBox.Focus();
                return;
            }

            if (this.Save(name))
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Utwórz plik nowej bazy danych z szablonu.
        /// </summary>
        protected virtual bool Save(string name)
        {
            // Without the template file no database is created, and false keeps the dialog open.
            if (!File.Exists(DataBaseManager.TemplateFileName))
            {
                FormMessageBox.Error("Nie znaleziono szablonu bazy danych.");
                return false;
            }

            DataBaseManager.CreateDataBase(name);
            return true;
        }

        /// <summary>
        /// Sprawdź nazwę bazy danych; zwraca komunikat błędu lub pusty łańcuch.
        /// </summary>
        private static string CheckName(string name)
        {
            if (name == "")
            {
                return "Podaj nazwę " + DataBaseManager.GetSingularDataName(2, true) + ".";
            }
            // Rejects characters not allowed in file names, since the name becomes a file name
            // with the .db extension.
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return "Nazwa zawiera niedozwolone znaki.";
            }
            // Uniqueness is checked against the name with .db appended.
            if (DataBaseManager.DataBaseExists(name + ".db"))
            {
                return DataBaseManager.GetSingularDataName(1, false) + " o podanej nazwie już istnieje.";
            }
            return "";
        }

        private void InitializeComponent()
        {
            this.label = new Label();
            this.textBox = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // label
            this.label.Location = new Point(Schemas.Scale(12), Schemas.Scale(12));
            this.label.Size = new Size(Schemas.Scale(300), Schemas.Scale(18));
            // textBox
            this.textBox.Location = new Point(Schemas.Scale(12), Schemas.Scale(34));
            this.textBox.Size = new Size(Schemas.Scale(300), Schemas.Scale(22));
            // buttonOk
            this.buttonOk.Location = new Point(Schemas.Scale(116), Schemas.Scale(70));
            this.buttonOk.Size = new Size(Schemas.Scale(94), Schemas.Scale(28));
            this.buttonOk.Text = "&OK";
            this.buttonOk.Click += new EventHandler(this.ButtonOkClick);
            // buttonCancel
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(Schemas.Scale(218), Schemas.Scale(70));
            this.buttonCancel.Size = new Size(Schemas.Scale(94), Schemas.Scale(28));
            this.buttonCancel.Text = "&Anuluj";
            // FormDataBaseAdd
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(Schemas.Scale(324), Schemas.Scale(110));
            this.Controls.Add(this.label);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Font = Schemas.GetFont();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
