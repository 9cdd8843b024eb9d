/*
 * A modal progress dialog that runs an action on the UI thread once it is shown and closes itself
 * when the action ends. The action reports through SetProgress, whose DoEvents lets Cancel clicks
 * be handled, and it polls Canceled to stop early.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    public class FormProgress : Form
    {
        private Label label;
        private ProgressBar progressBar;
        private Button buttonCancel;
        private Action action;
        private bool canceled;
        private bool running;

        public FormProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wykonaj operację, pokazując okno postępu do jej zakończenia.
        /// </summary>
        public void Start(Action action)
        {
            this.action = action;
            // Reset so a reused dialog does not start out already cancelled.
            this.canceled = false;
            this.ShowDialog();
        }

        /// <summary>
        /// Pokaż postęp operacji: index z count oraz opis.
        /// </summary>
        public void SetProgress(int index, int count, string text)
        {
            this.label.Text = text;
            // Maximum is at least 1 and Value is clamped into range: count 0 gives Maximum 1, and
            // index 7 of 5 shows 5.
            this.progressBar.Maximum = Math.Max(count, 1);
            this.progressBar.Value = Math.Min(Math.Max(index, 0), this.progressBar.Maximum);
            Application.DoEvents();
        }

        public bool Canceled
        {
            get { return this.canceled; }
        }

        private void FormProgressShown(object sender, EventArgs e)
        {
            // Lets the dialog paint before the action blocks the message loop.
            Application.DoEvents();
            this.running = true;
            try
            {
                this.action();
            }
            finally
            {
                // running is cleared before Close so that the closing handler lets the window
                // close.
                this.running = false;
                this.Close();
            }
        }

        private void FormProgressFormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.running)
            {
                this.ButtonCancelClick(sender, e);
                // While the action runs, closing the window only requests cancellation.
                e.Cancel = true;
            }
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            this.canceled = true;
            this.buttonCancel.Enabled = false;
            this.label.Text = "Anulowanie...";
        }

        private void InitializeComponent()
        {
            this.label = new Label();
            this.progressBar = new ProgressBar();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // label
            this.label.Location = new Point(Schemas.Scale(12), Schemas.Scale(12));
            this.label.Size = new Size(Schemas.Scale(376), Schemas.Scale(20));
            this.label.Text = "Proszę czekać...";
            // progressBar
            this.progressBar.Location = new Point(Schemas.Scale(12), Schemas.Scale(38));
            this.progressBar.Size = new Size(Schemas.Scale(376), Schemas.Scale(20));
            // buttonCancel
            this.buttonCancel.Location = new Point(Schemas.Scale(298), Schemas.Scale(70));
            this.buttonCancel.Size = new Size(Schemas.Scale(90), Schemas.Scale(26));
            this.buttonCancel.Text = "&Anuluj";
            this.buttonCancel.Click += new EventHandler(this.ButtonCancelClick);
            // FormProgress
            this.ClientSize = new Size(Schemas.Scale(400), Schemas.Scale(108));
            this.Controls.Add(this.label);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonCancel);
            this.Font = Schemas.GetFont();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Main.Subtitle;
            this.Shown += new EventHandler(this.FormProgressShown);
            this.FormClosing += new FormClosingEventHandler(this.FormProgressFormClosing);
            this.ResumeLayout(false);
        }
    }
}
