/*
 * Embeds an existing FormWindow inside a new top-level FormWindow, turning the content into a
 * borderless child that fills the host. The constructor copies the content's name, title, size and
 * minimum size so the host starts out matching it. On first load the content is re-parented and
 * shown, and its menu strip becomes the host's main menu. On closing, the content's DialogResult
 * passes to the host and its window state is saved; ReleaseContent detaches the content, and
 * Dispose disposes it only while this host is still its parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    internal class FormWindowHost : FormWindow
    {
        private readonly FormWindow content;
        /// <summary>
        /// Set on the first AttachContent so a repeated call never re-parents or resizes the
        /// content.
        /// </summary>
        private bool attached;

        public FormWindowHost(FormWindow content)
        {
            if (content == null) { throw new ArgumentNullException("content"); }
            this.content = content;
            this.Name = content.Name;
            this.Text = content.Text;
            this.ClientSize = content.Size;
            this.MinimumSize = content.MinimumSize;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Attaching before base.OnLoad lets Load handlers see the content already docked
            // inside the host.
            this.AttachContent();
            base.OnLoad(e);
            this.Text = this.content.Text;
            if (this.content.Icon != null)
            {
                this.Icon = this.content.Icon;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.content != null && !this.content.IsDisposed)
            {
                // A None result leaves the host's own DialogResult unchanged.
                if (this.content.DialogResult != DialogResult.None)
                {
                    this.DialogResult = this.content.DialogResult;
                }
                this.content.SaveWindowState();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Once ReleaseContent has removed the content, its Parent is no longer this host, so
            // the host leaves it undisposed.
            if (disposing && this.content != null && !this.content.IsDisposed && object.ReferenceEquals(this.content.Parent, this))
            {
                this.content.Dispose();
            }
            base.Dispose(disposing);
        }

        public void ReleaseContent()
        {
            if (this.content == null || this.content.IsDisposed)
            {
                return;
            }

            // Hidden and detached, not disposed, so the content can be used again elsewhere.
            this.content.Hide();
            if (object.ReferenceEquals(this.content.Parent, this))
            {
                this.Controls.Remove(this.content);
            }
        }

        private void AttachContent()
        {
            if (this.attached) { return; }
            this.attached = true;

            this.SuspendLayout();
            try
            {
                this.content.SetHostMode(FormWindowHostMode.External);
                this.content.TopLevel = false;
                this.content.FormBorderStyle = FormBorderStyle.None;
                this.content.ControlBox = false;
                this.content.ShowInTaskbar = false;
                this.content.Dock = DockStyle.None;
                this.content.Location = Point.Empty;
                EnableContentMenu();
                if (this.content.Parent != null)
                {
                    this.content.Parent.Controls.Remove(this.content);
                }
                this.Controls.Add(this.content);
                this.content.Show();

                // Sizing the client area before docking keeps the content's size: an 800x600
                // content gives an 800x600 client area. A zero width or height keeps the size set
                // in the constructor.
                if (this.content.Width > 0 && this.content.Height > 0)
                {
                    this.ClientSize = this.content.Size;
                }
                this.content.Dock = DockStyle.Fill;

                // Null when the content has no menu strip.
                MainMenuStrip = GetContentMenuStrip();
            }
            finally
            {
                this.ResumeLayout(true);
            }
        }

        private void EnableContentMenu()
        {
            MenuStrip menuStrip = GetContentMenuStrip();
            if (menuStrip == null) { return; }

            menuStrip.Enabled = true;
            menuStrip.Visible = true;
        }

        private MenuStrip GetContentMenuStrip()
        {
            if (this.content.MainMenuStrip != null)
            {
                return this.content.MainMenuStrip;
            }

            // Only direct children are searched, and the first MenuStrip found wins.
            foreach (Control child in this.content.Controls)
            {
                MenuStrip menuStrip = child as MenuStrip;
                if (menuStrip != null)
                {
                    return menuStrip;
                }
            }

            return null;
        }
    }
}
