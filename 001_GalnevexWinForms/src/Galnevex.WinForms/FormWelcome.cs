/*
 * A borderless startup window that shows the program subtitle and a startup message centered on
 * white, with a thin silver strip docked along its bottom edge.
 */
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Okno powitalne pokazywane podczas uruchamiania programu.
    /// </summary>
    public class FormWelcome : Form
    {
        private Label labelTitle;
        private Label labelInformation;
        private Panel panel;

        public FormWelcome()
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the label without text.
            this.labelTitle.Text = Main.Subtitle;
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Uruchamianie programu nie obsługuje komunikatów, więc okno rysujemy od razu.
            if (this.Visible) this.Refresh();
        }

        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.labelInformation = new Label();
            this.panel = new Panel();
            this.SuspendLayout();
            // labelTitle
            this.labelTitle.Font = new Font("Arial", Schemas.TextScale(18F), FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            this.labelTitle.Location = new Point(0, Schemas.Scale(40));
            this.labelTitle.Size = new Size(Schemas.Scale(420), Schemas.Scale(40));
            this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            // labelInformation
            this.labelInformation.Location = new Point(0, Schemas.Scale(100));
            this.labelInformation.Size = new Size(Schemas.Scale(420), Schemas.Scale(24));
            this.labelInformation.Text = "Trwa uruchamianie programu...";
            this.labelInformation.TextAlign = ContentAlignment.MiddleCenter;
            // panel
            this.panel.BackColor = Color.Silver;
            this.panel.Dock = DockStyle.Bottom;
            this.panel.Height = Schemas.Scale(6);
            // FormWelcome
            this.BackColor = Color.White;
            this.ClientSize = new Size(Schemas.Scale(420), Schemas.Scale(160));
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelInformation);
            this.Controls.Add(this.panel);
            this.Font = Schemas.GetFont(9F);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "FormWelcome";
            this.ResumeLayout(false);
        }
    }
}
