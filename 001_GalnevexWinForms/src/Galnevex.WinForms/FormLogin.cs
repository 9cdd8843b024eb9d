/*
 * Login dialog that lists the USERNAME values of _USER rows whose ACTIVE field is true, selects
 * the first one and puts focus on the password box. OK passes the chosen name and password to
 * UserContext.Login. Success closes the dialog with OK; failure shows a warning, clears the
 * password and keeps the dialog open.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Logowanie aktywnego użytkownika z tabeli _USER.
    /// </summary>
    public class FormLogin : Form
    {
        private Label labelUser;
        private Label labelPassword;
        private ComboBox comboBoxUser;
        private TextBox textBoxPassword;
        private Button buttonOk;
        private Button buttonCancel;

        public FormLogin()
        {
            InitializeComponent();
            foreach (DataRow user in DataBase.Select("USERNAME", "_USER", DataFunctions.WhereEquals("ACTIVE", true), "USERNAME", "", 0).Rows)
            {
                this.comboBoxUser.Items.Add(user["USERNAME"].ToString());
            }
            // With no active users, nothing is preselected and the combo box stays empty.
            if (this.comboBoxUser.Items.Count > 0)
            {
                this.comboBoxUser.SelectedIndex = 0;
            }
            this.ActiveControl = this.textBoxPassword;
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            // The DropDownList style means the name can only be one of the listed users.
            if (UserContext.Login(this.comboBoxUser.Text, this.textBoxPassword.Text))
            {
                this.DialogResult = DialogResult.OK;
                return;
            }

            FormMessageBox.Warning("Nieprawidłowa nazwa użytkownika lub hasło.");
            this.textBoxPassword.Clear();
            this.textBoxPassword.Focus();
        }

        private void InitializeComponent()
        {
            this.labelUser = new Label();
            this.labelPassword = new Label();
            this.comboBoxUser = new ComboBox();
            this.textBoxPassword = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // labelUser
            this.labelUser.Location = new Point(Schemas.Scale(12), Schemas.Scale(15));
            this.labelUser.Size = new Size(Schemas.Scale(90), Schemas.Scale(18));
            this.labelUser.Text = "Użytkownik:";
            // comboBoxUser
            this.comboBoxUser.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxUser.Location = new Point(Schemas.Scale(108), Schemas.Scale(12));
            this.comboBoxUser.Size = new Size(Schemas.Scale(204), Schemas.Scale(22));
            // labelPassword
            this.labelPassword.Location = new Point(Schemas.Scale(12), Schemas.Scale(45));
            this.labelPassword.Size = new Size(Schemas.Scale(90), Schemas.Scale(18));
            this.labelPassword.Text = "Hasło:";
            // textBoxPassword
            this.textBoxPassword.Location = new Point(Schemas.Scale(108), Schemas.Scale(42));
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new Size(Schemas.Scale(204), Schemas.Scale(22));
            // buttonOk
            this.buttonOk.Location = new Point(Schemas.Scale(116), Schemas.Scale(80));
            this.buttonOk.Size = new Size(Schemas.Scale(94), Schemas.Scale(28));
            this.buttonOk.Text = "&Zaloguj";
            this.buttonOk.Click += new EventHandler(this.ButtonOkClick);
            // buttonCancel
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(Schemas.Scale(218), Schemas.Scale(80));
            this.buttonCancel.Size = new Size(Schemas.Scale(94), Schemas.Scale(28));
            this.buttonCancel.Text = "&Anuluj";
            // FormLogin
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(Schemas.Scale(324), Schemas.Scale(120));
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.comboBoxUser);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Font = Schemas.GetFont();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Logowanie - " + Main.Subtitle;
            this.ResumeLayout(false);
        }
    }
}
