/*
 * A base form that restores and stores its window placement under its Name in user settings, and
 * gives subclasses load, save and grid-sizing hooks. On Load, standalone windows apply their saved
 * placement and LoadSettings runs. Shown marks the form ready and fits its managed grids. A
 * closing that is not cancelled saves the placement and calls SaveSettings. SetHostMode must be
 * called before Load, because hostMode decides whether placement is read and written.
 */
using Galnevex.Library.Data;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    public class FormWindow : Form
    {
        private FormWindowHostMode hostMode;
        private bool isReady;

        public FormWindow()
        {
            hostMode = FormWindowHostMode.None;
            isReady = false;
            Load += FormLoad;
            Shown += FormShown;
        }

        protected virtual void FormLoad(object sender, EventArgs e)
        {
            // Only forms with host mode None restore their placement, unless a subclass overrides
            // this property.
            if (ShouldApplyWindowPlacementOnLoad)
                ApplyWindowPlacementFromSettings();
            LoadSettings();
        }

        protected virtual void FormShown(object sender, EventArgs e)
        {
            IsReady = true;
            AdjustDataGridViews();
            ResizeDataGridViews();
        }

        protected virtual void LoadSettings()
        {
        }

        protected virtual void SaveSettings()
        {
        }

        protected virtual void ButtonAcceptClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            // Both results are set, so an embedded form also ends its host when the host is shown
            // as a modal dialog.
            WindowForm.DialogResult = DialogResult.OK;
        }

        protected virtual bool ShouldApplyWindowPlacementOnLoad
        {
            get { return hostMode == FormWindowHostMode.None; }
        }

        public void ApplyWindowPlacementFromSettings()
        {
            int width = Settings.ReadUserInt(Name, "Width", 0);
            int height = Settings.ReadUserInt(Name, "Height", 0);
            // Width and height default to 0, so a window that was never saved keeps its designed
            // size and start position.
            if (width <= 0 || height <= 0)
                return;

            StartPosition = FormStartPosition.Manual;
            // Left and Top fall back to the current position. Maximized is applied after Bounds so
            // that the saved size becomes the restore size.
            Bounds = new Rectangle(Settings.ReadUserInt(Name, "Left", Left), Settings.ReadUserInt(Name, "Top", Top), width, height);
            if (Settings.ReadUserBool(Name, "Maximized", false))
                WindowState = FormWindowState.Maximized;
        }

        public void SaveWindowState()
        {
            if (hostMode == FormWindowHostMode.None)
            {
                // RestoreBounds is used when the window is maximized or minimized, so the
                // normal-size rectangle is the one stored.
                Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
                Settings.WriteUserInt(Name, "Left", bounds.Left);
                Settings.WriteUserInt(Name, "Top", bounds.Top);
                Settings.WriteUserInt(Name, "Width", bounds.Width);
                Settings.WriteUserInt(Name, "Height", bounds.Height);
                Settings.WriteUserBool(Name, "Maximized", WindowState == FormWindowState.Maximized);
            }
            // Runs for hosted forms too, even though their placement is not stored.
            SaveSettings();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call raises FormClosing first, so a handler that cancels the close also
            // stops the save.
            base.OnFormClosing(e);
            if (!e.Cancel)
                SaveWindowState();
        }

        internal void SetHostMode(FormWindowHostMode hostMode)
        {
            this.hostMode = hostMode;
        }

        internal FormWindowHostMode HostMode
        {
            get { return hostMode; }
        }

        /// <summary>
        /// Okno najwyższego poziomu, w którym wyświetlany jest formularz (on sam albo okno, które go osadza).
        /// </summary>
        protected Form WindowForm
        {
            // ParentForm is the form containing this one when it is not top-level.
            get { return TopLevel ? this : ParentForm; }
        }

        public bool IsReady
        {
            get { return isReady; }
            set { isReady = value; }
        }

        public void AdjustDataGridViews()
        {
            AdjustDataGridViews(this, false);
        }

        public void ResizeDataGridViews()
        {
            // Skipped until FormShown sets IsReady.
            if (IsReady)
                AdjustDataGridViews(this, true);
        }

        private void AdjustDataGridViews(Control parent, bool visibleOnly)
        {
            // Depth-first: children are adjusted before the parent's own grid check, and with
            // visibleOnly a hidden control's whole subtree is skipped.
            foreach (Control control in parent.Controls)
            {
                if (visibleOnly && !control.Visible)
                    continue;
                AdjustDataGridViews(control, visibleOnly);
                if (control is DataGridView && control.Tag is DataGridViewManager)
                    (control.Tag as DataGridViewManager).AutoAdjustIfProportional();
            }
        }
    }
}
