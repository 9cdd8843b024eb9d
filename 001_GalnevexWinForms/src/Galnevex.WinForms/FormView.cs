/*
 * A base class for views that build their controls through helper calls. Each Add method creates a
 * control, stores it in the matching Last property for the caller to adjust, and places child
 * controls into LastParentControl. LastParentControl starts as the form and becomes each new tab
 * page. LastTabControl must be assigned before AddTabPage is called. Grids carry their
 * DataGridViewManager in Tag, where GetDataGridViewManager and the FormWindow grid adjustment look
 * for it. The remaining methods are menu and toolbar handlers for switching databases, import,
 * export, the operation register, web links and the About box.
 */
using Galnevex.Library.Data;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    public class FormView : FormWindow
    {
        public FormView()
        {
            // Tab icons use 32-bit color at 16 pixels, scaled by Schemas.Scale.
            LastImageList = new ImageList
            {
                ColorDepth = ColorDepth.Depth32Bit,
                ImageSize = new Size(Schemas.Scale(16), Schemas.Scale(16))
            };
            // Controls added before the first tab page go directly onto the form.
            LastParentControl = this;
        }

        public ImageList LastImageList { get; set; }
        public ToolStripButton LastToolStripButton { get; set; }
        public ToolStripDropDownButton LastToolStripDropDownButton { get; set; }
        public ToolStripMenuItem LastToolStripMenuItem { get; set; }
        public TabControl LastTabControl { get; set; }
        public TabPage LastTabPage { get; set; }
        public DataGridView LastDataGridView { get; set; }
        public Control LastParentControl { get; set; }
        public PictureBox LastPictureBox { get; set; }
        public Label LastLabel { get; set; }

        /// <summary>
        /// Czy okno jest wyświetlane wewnątrz okna głównego programu.
        /// </summary>
        public bool IsInternalRender
        {
            get { return HostMode == FormWindowHostMode.Internal; }
        }

        public void SetIcon(string imageFileName)
        {
            // The HICON made from the 16x16 image becomes the window icon; the image must be a
            // Bitmap or the cast throws.
            Icon = Icon.FromHandle(((Bitmap)Schemas.Image(imageFileName, 16, 16, true)).GetHicon());
        }

        public int AddToImageList(string imageFileName)
        {
            LastImageList.Images.Add(Schemas.Image(imageFileName, 16, 16, true));
            // Returns the index of the image just added. There is no duplicate check: a list
            // holding 2 images returns 2, and the same file added twice takes two slots.
            return LastImageList.Images.Count - 1;
        }

        private Image GetImage(string imageFileName)
        {
            // A null or empty name gives no image, so the item shows text only.
            return string.IsNullOrEmpty(imageFileName) ? null : Schemas.Image(imageFileName, 16, 16, true);
        }

        public ToolStripButton AddToolStripButton(ToolStrip toolStrip, string text, string toolTip, string imageFileName, EventHandler onClick)
        {
            LastToolStripButton = AddToolStripItem(toolStrip, new ToolStripButton(text, GetImage(imageFileName), onClick), toolTip);
            return LastToolStripButton;
        }

        public ToolStripDropDownButton AddToolStripDropDownButton(ToolStrip toolStrip, string text, string toolTip, string imageFileName, EventHandler onClick)
        {
            LastToolStripDropDownButton = AddToolStripItem(toolStrip, new ToolStripDropDownButton(text, GetImage(imageFileName), onClick), toolTip);
            return LastToolStripDropDownButton;
        }

        private T AddToolStripItem<T>(ToolStrip toolStrip, T toolStripItem, string toolTip) where T : ToolStripItem
        {
            toolStripItem.ToolTipText = toolTip;
            // Images keep the size they were loaded at instead of being rescaled by the tool
            // strip.
            toolStripItem.ImageScaling = ToolStripItemImageScaling.None;
            toolStrip.Items.Add(toolStripItem);
            return toolStripItem;
        }

        public ToolStripMenuItem AddToolStripMenuItem(ToolStripMenuItem toolStripMenuItem, string text, string imageFileName, EventHandler onClick, string shortCut)
        {
            // A null image name is passed on as an empty string.
            LastToolStripMenuItem = ViewManager.CreateContextMenuStrip(onClick, text, imageFileName ?? "", shortCut);
            toolStripMenuItem.DropDownItems.Add(LastToolStripMenuItem);
            return LastToolStripMenuItem;
        }

        public ToolStripMenuItem AddToolStripMenuItem(ToolStrip toolStrip, string text, string imageFileName, EventHandler onClick, string shortCut)
        {
            LastToolStripMenuItem = ViewManager.CreateContextMenuStrip(onClick, text, imageFileName ?? "", shortCut);
            toolStrip.Items.Add(LastToolStripMenuItem);
            return LastToolStripMenuItem;
        }

        public void AddToolStripSeparator(ToolStrip toolStrip)
        {
            AddSeparator(toolStrip.Items);
        }

        public void AddToolStripMenuSeparator(ToolStripMenuItem toolStripMenuItem)
        {
            AddSeparator(toolStripMenuItem.DropDownItems);
        }

        private void AddSeparator(ToolStripItemCollection items)
        {
            // Skips a separator at the start of the list or right after another separator.
            if (items.Count > 0 && !(items[items.Count - 1] is ToolStripSeparator))
                items.Add(new ToolStripSeparator());
        }

        public void AddTabPage(string text, string imageFileName)
        {
            LastTabPage = new TabPage(text);
            // ImageIndex refers to LastImageList, so the icon shows only if the tab control uses
            // that list.
            if (!string.IsNullOrEmpty(imageFileName))
                LastTabPage.ImageIndex = AddToImageList(imageFileName);
            LastTabControl.TabPages.Add(LastTabPage);
            // Later controls go onto this tab page until another tab page is added.
            LastParentControl = LastTabPage;
        }

        public void AddDataGridViewManager(int left, int top, int width, int height, Grid grid, bool autoOpen)
        {
            // Position and size are used as given, unlike AddPictureBox, which scales its size.
            LastDataGridView = new DataGridView
            {
                Name = grid.Name,
                Location = new Point(left, top),
                Size = new Size(width, height)
            };
            LastParentControl.Controls.Add(LastDataGridView);
            // The manager is attached after the grid is added to its parent; Tag is how grids are
            // found again by name.
            LastDataGridView.Tag = new DataGridViewManager(grid, LastDataGridView, autoOpen);
        }

        public DataGridViewManager GetDataGridViewManager(string name, int index)
        {
            foreach (Control control in Controls.Find(name, true))
            {
                // index-- counts down only over matching grids: index 1 skips the first such grid
                // and returns the second. Returns null when fewer grids match.
                if (control is DataGridView && control.Tag is DataGridViewManager && index-- == 0)
                    return control.Tag as DataGridViewManager;
            }
            return null;
        }

        public Label GetLabel(string name)
        {
            // Controls.Find searches all nested controls; the first Label with that name is
            // returned.
            foreach (Control control in Controls.Find(name, true))
            {
                if (control is Label)
                    return control as Label;
            }
            return null;
        }

        public void AddPictureBox(int left, int top, string imageFileName, int width, int height)
        {
            // The box size is scaled, but the image is requested at the unscaled width and height
            // and drawn centered without stretching.
            LastPictureBox = new PictureBox
            {
                Location = new Point(left, top),
                Size = new Size(Schemas.Scale(width), Schemas.Scale(height)),
                Image = Schemas.Image(imageFileName, width, height, true),
                SizeMode = PictureBoxSizeMode.CenterImage
            };
            LastParentControl.Controls.Add(LastPictureBox);
        }

        public void AddLabelLeft(int left, int top, string text)
        {
            // AutoSize sizes the label to its text, so only the top-left position is given.
            LastLabel = new Label
            {
                Location = new Point(left, top),
                Text = text,
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft
            };
            LastParentControl.Controls.Add(LastLabel);
        }

        /// <summary>
        /// Zamyka okno, w którym wyświetlany jest widok.
        /// </summary>
        public void CloseViewWindow()
        {
            // WindowForm is the hosting window when the view is embedded, so this closes that
            // window rather than only the view.
            WindowForm.Close();
        }

        public void ExportClick(object sender, EventArgs e)
        {
            new Export().ExportFromDialog();
        }

        public void ImportClick(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|Microsoft Database Engine (*.mdb)|*.mdb|SQLite (*.db)|*.db",
                Title = "Import bazy danych"
            };
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            // Only Imported and Error show a message; other statuses return silently. After a
            // successful import, the current database file is opened again through ChangeDataBase.
            switch (new Import().ImportFromFile(openFileDialog.FileName))
            {
                case ImportStatus.Imported:
                    FormMessageBox.Information("Import bazy danych zakończył się powodzeniem.");
                    FormController.ChangeDataBase(DataBase.FileName);
                    break;
                case ImportStatus.Error:
                    FormMessageBox.Error("Wystąpił błąd podczas importu bazy danych.");
                    break;
            }
        }

        public void DataBaseClick(object sender, EventArgs e)
        {
            // The sender must be a menu item whose Tag is a DataBaseItem. Choosing the database
            // already open, or getting true from CheckLocked, does nothing.
            DataBaseItem dataBaseItem = (sender as ToolStripMenuItem).Tag as DataBaseItem;
            if (dataBaseItem.FileName != DataBase.FileName && !Main.CheckLocked())
                FormController.ChangeDataBase(dataBaseItem.FileName);
        }

        public void DataBaseChangeClick(object sender, EventArgs e)
        {
            if (!Main.CheckLocked())
                new FormDataBase(false).ShowDialog();
        }

        public void OperationRegisterClick(object sender, EventArgs e)
        {
            using (Form form = new Form())
            {
                form.Text = "Rejestr operacji";
                form.Size = new Size(Schemas.Scale(800), Schemas.Scale(500));
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowInTaskbar = false;
                // A read-only, unwrapped, monospaced viewer of the register file, left empty when
                // the file is missing. The using block disposes the form after the modal dialog
                // closes.
                form.Controls.Add(new TextBox
                {
                    Dock = DockStyle.Fill,
                    Multiline = true,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Both,
                    WordWrap = false,
                    Font = new Font(FontFamily.GenericMonospace, Schemas.TextScale(9)),
                    Text = File.Exists(OperationRegister.FileName) ? File.ReadAllText(OperationRegister.FileName) : ""
                });
                form.ShowDialog();
            }
        }

        public void RegisterClick(object sender, EventArgs e)
        {
            Links.GoToBuyLicense();
        }

        public void HelpClick(object sender, EventArgs e)
        {
            Links.GoTo("help");
        }

        public void HelpContextClick(object sender, EventArgs e)
        {
            // The view Name is escaped for the query string; for example, a space in the name
            // becomes %20.
            Links.GoTo("help?topic=" + Uri.EscapeDataString(Name));
        }

        public void HelpFAQClick(object sender, EventArgs e)
        {
            Links.GoTo("faq");
        }

        public void GoToWebsiteClick(object sender, EventArgs e)
        {
            Links.GoTo("");
        }

        public void BuyExtensionsClick(object sender, EventArgs e)
        {
            Links.GoTo("extensions");
        }

        public void SuggestNewOptionClick(object sender, EventArgs e)
        {
            Links.GoTo("suggestion");
        }

        public void ReportMistakeClick(object sender, EventArgs e)
        {
            Links.GoTo("report-mistake");
        }

        public void AboutClick(object sender, EventArgs e)
        {
            // Shows the title and the version on separate lines.
            FormMessageBox.Information(Main.Title + "\r\nWersja: " + Application.ProductVersion);
        }
    }
}
