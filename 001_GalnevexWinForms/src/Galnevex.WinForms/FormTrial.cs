/*
 * A dialog telling the user the trial period has ended. Buy opens the license purchase page.
 * Close, also bound to Escape as the cancel button, closes it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Informacja o końcu okresu próbnego z przejściem do zakupu licencji.
    /// </summary>
    public class FormTrial : Form
    {
        private Label label;
        private Button buttonBuy;
        private Button buttonClose;

        public FormTrial()
        {
            InitializeComponent();
            // Filled in after InitializeComponent, which creates the label.
            this.label.Text = "Okres próbny programu (" + License.TrialDays + " dni) dobiegł końca. Aby dalej korzystać z programu, zakup licencję.";
        }

        private void ButtonBuyClick(object sender, EventArgs e)
        {
            Links.GoToBuyLicense();
        }

        private void InitializeComponent()
        {
            this.label = new Label();
            this.buttonBuy = new Button();
            this.buttonClose = new Button();
            this.SuspendLayout();
            // label
            this.label.Location = new Point(Schemas.Scale(12), Schemas.Scale(12));
            this.label.Size = new Size(Schemas.Scale(376), Schemas.Scale(60));
            // buttonBuy
            this.buttonBuy.Location = new Point(Schemas.Scale(168), Schemas.Scale(84));
            this.buttonBuy.Size = new Size(Schemas.Scale(120), Schemas.Scale(28));
            this.buttonBuy.Text = "&Kup licencję";
            this.buttonBuy.Click += new EventHandler(this.ButtonBuyClick);
            // buttonClose
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(Schemas.Scale(294), Schemas.Scale(84));
            this.buttonClose.Size = new Size(Schemas.Scale(94), Schemas.Scale(28));
            this.buttonClose.Text = "&Zamknij";
            // FormTrial
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(Schemas.Scale(400), Schemas.Scale(124));
            this.Controls.Add(this.label);
            this.Controls.Add(this.buttonBuy);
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
