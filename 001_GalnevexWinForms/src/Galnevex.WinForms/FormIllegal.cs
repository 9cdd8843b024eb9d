/*
 * Shows a fixed notice and the license code in a read-only text box, so the code can be copied but
 * not edited. The private constructor means the form is created only through Show, which opens it
 * modally or modelessly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Informacja o kluczu licencyjnym uznanym za nielegalny, z kodem licencji do przekazania producentowi.
    /// </summary>
    public class FormIllegal : Form
    {
        private Label label;
        private TextBox textBoxCode;
        private Button buttonClose;

        private FormIllegal(string code)
        {
            InitializeComponent();
            this.textBoxCode.Text = code;
        }

        /// <summary>
        /// Pokaż informację o nielegalnym kluczu licencji.
        /// </summary>
        /// <param name="code">Kod licencji</param>
        /// <param name="modal">Jeżeli true, okno jest modalne</param>
        public static void Show(string code, bool modal)
        {
            FormIllegal formIllegal = new FormIllegal(code);
            if (modal)
                formIllegal.ShowDialog();
            else
                formIllegal.Show();
        }

        private void InitializeComponent()
        {
            this.label = new Label();
            this.textBoxCode = new TextBox();
            this.buttonClose = new Button();
            this.SuspendLayout();
            // label
            this.label.Location = new Point(Schemas.Scale(12), Schemas.Scale(12));
            this.label.Size = new Size(Schemas.Scale(376), Schemas.Scale(48));
            this.label.Text = "Klucz licencyjny programu został uznany za nielegalny. Skontaktuj się z producentem programu, podając poniższy kod licencji.";
            // textBoxCode
            this.textBoxCode.Location = new Point(Schemas.Scale(12), Schemas.Scale(64));
            this.textBoxCode.ReadOnly = true;
            this.textBoxCode.Size = new Size(Schemas.Scale(376), Schemas.Scale(22));
            // buttonClose
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(Schemas.Scale(294), Schemas.Scale(98));
            this.buttonClose.Size = new Size(Schemas.Scale(94), Schemas.Scale(28));
            this.buttonClose.Text = "&Zamknij";
            this.buttonClose.Click += delegate (object sender, EventArgs e) { this.Close(); };
            // FormIllegal
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(Schemas.Scale(400), Schemas.Scale(138));
            this.Controls.Add(this.label);
            this.Controls.Add(this.textBoxCode);
            this.Controls.Add(this.buttonClose);
            this.Font = Schemas.GetFont();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Main.Subtitle;
            this.ResumeLayout(false);
        }
    }
}
