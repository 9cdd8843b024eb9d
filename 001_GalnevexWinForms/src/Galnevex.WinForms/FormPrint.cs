/*
 * A modal print preview for a PrintItem. Open builds the print. Choosing an orientation then
 * renders every page as an image into the pages collection. The picture box, the Previous/Next
 * buttons and keys, the printer, PNG saving and mail all read from that collection. Each
 * orientation change disposes the old images and renders new ones, and Open disposes them after
 * the dialog closes. pageIndex holds the page on screen, and ShowPage keeps it inside the
 * collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Podgląd wydruku: strony wydruku jako obrazy, drukowanie, zapis stron do plików i wysyłka e-mailem.
    /// </summary>
    public class FormPrint : Form
    {
        private readonly PrintItem printItem;
        /// <summary>
        /// Rendered pages owned by this form; null before the first render and after ClearPages,
        /// which disposes them.
        /// </summary>
        private Collection<Image> pages;
        private int pageIndex;
        private ToolStrip toolStrip;
        private ToolStripButton buttonPrint;
        private ToolStripButton buttonSave;
        private ToolStripButton buttonMail;
        private ToolStripButton buttonPrevious;
        private ToolStripButton buttonNext;
        private ToolStripLabel labelPage;
        private ToolStripComboBox comboBoxOrientation;
        private ToolStripButton buttonClose;
        private PictureBox pictureBox;

        public FormPrint(PrintItem printItem)
        {
            this.printItem = printItem;
            InitializeComponent();
            // Combo item positions are later compared with the PrintOrientation constants, so the
            // items must keep the order the enumeration yields.
            foreach (DataFieldListItem item in new PrintOrientation())
            {
                this.comboBoxOrientation.Items.Add(item);
            }
        }

        /// <summary>
        /// Utwórz wydruk i pokaż jego podgląd.
        /// </summary>
        public void Open()
        {
            this.printItem.CreatePrint();
            this.Text = "Podgląd wydruku - " + this.printItem.PrintManager.Title;
            // Setting the index raises SelectedIndexChanged when the index changes, which renders
            // the pages before the dialog appears; ShowDialog then blocks until the preview
            // closes.
            this.comboBoxOrientation.SelectedIndex = PrintOrientation.Portrait;
            this.ShowDialog();
            this.ClearPages();
        }

        private bool Landscape
        {
            get { return this.comboBoxOrientation.SelectedIndex == PrintOrientation.Landscape; }
        }

        private void RenderPages()
        {
            this.ClearPages();
            this.pages = this.printItem.PrintManager.Render(this.Landscape);
            this.ShowPage(0);
        }

        private void ClearPages()
        {
            // The picture box is detached before the images are disposed, so it never holds a
            // disposed image.
            this.pictureBox.Image = null;
            if (this.pages == null)
            {
                return;
            }
            foreach (Image page in this.pages)
            {
                page.Dispose();
            }
            this.pages = null;
        }

        private void ShowPage(int index)
        {
            // Clamps the requested page: with 3 pages, index 5 gives 2 and -1 gives 0. The label
            // then reads page 3 of 3 and Next is disabled.
            this.pageIndex = Math.Max(0, Math.Min(index, this.pages.Count - 1));
            this.pictureBox.Image = this.pages[this.pageIndex];
            this.labelPage.Text = "Strona " + (this.pageIndex + 1) + " z " + this.pages.Count;
            this.buttonPrevious.Enabled = this.pageIndex > 0;
            this.buttonNext.Enabled = this.pageIndex < this.pages.Count - 1;
        }

        private void ComboBoxOrientationSelectedIndexChanged(object sender, EventArgs e)
        {
            this.RenderPages();
        }

        private void ButtonPreviousClick(object sender, EventArgs e)
        {
            this.ShowPage(this.pageIndex - 1);
        }

        private void ButtonNextClick(object sender, EventArgs e)
        {
            this.ShowPage(this.pageIndex + 1);
        }

        private void ButtonPrintClick(object sender, EventArgs e)
        {
            using (PrintDocument printDocument = new PrintDocument())
            using (PrintDialog printDialog = new PrintDialog() { Document = printDocument, UseEXDialog = true })
            {
                printDocument.DocumentName = this.printItem.PrintManager.Title;
                // The printer page takes the preview orientation, so its shape matches the
                // rendered images drawn over the full page bounds.
                printDocument.DefaultPageSettings.Landscape = this.Landscape;
                if (printDialog.ShowDialog() != DialogResult.OK)
                {
                    // Cancelling the printer dialog also skips RefreshView.
                    return;
                }

                int page = 0;
                // The handler captures page, which counts pages already sent. With 2 pages, the
                // first call draws page 0 and sets HasMorePages; the second draws page 1 and
                // stops.
                printDocument.PrintPage += delegate (object sender1, PrintPageEventArgs e1)
                {
                    e1.Graphics.DrawImage(this.pages[page], e1.PageBounds);
                    page++;
                    e1.HasMorePages = page < this.pages.Count;
                };
                printDocument.Print();
            }

            if (this.printItem.RefreshView != null)
            {
                this.printItem.RefreshView();
            }
        }

        private void ButtonSaveClick(object sender, EventArgs e)
        {
            string fileName = Controller.SaveFileBox("Zapisz wydruk", "Obraz PNG (*.png)|*.png", "png", Utils.ToFileName(this.printItem.PrintManager.Title) + ".png");
            if (fileName == "")
            {
                return;
            }

            // Wielostronicowy wydruk: kolejne strony w plikach z numerem strony.
            for (int i = 0; i < this.pages.Count; i++)
            {
                // For example, report.png with 3 pages gives report_1.png to report_3.png in the
                // same folder.
                string pageFileName = this.pages.Count == 1 ? fileName : Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_" + (i + 1) + Path.GetExtension(fileName));
                this.pages[i].Save(pageFileName, ImageFormat.Png);
            }
        }

        private void ButtonMailClick(object sender, EventArgs e)
        {
            FormSendMail.OpenSendMail(this.printItem, this.Landscape);
        }

        private void ButtonCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FormPrintKeyDown(object sender, KeyEventArgs e)
        {
            // The buttons' Enabled states double as the bounds check; KeyPreview lets the form see
            // these keys before the focused control does.
            if (e.KeyCode == Keys.PageUp && this.buttonPrevious.Enabled)
            {
                this.ShowPage(this.pageIndex - 1);
            }
            else if (e.KeyCode == Keys.PageDown && this.buttonNext.Enabled)
            {
                this.ShowPage(this.pageIndex + 1);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Appends to the end of toolStrip, so the order of calls in InitializeComponent is the
        /// toolbar order.
        /// </summary>
        private ToolStripButton AddButton(string text, string imageFileName, EventHandler onClick)
        {
            ToolStripButton button = new ToolStripButton(text, Schemas.Image(imageFileName, 16, 16, true), onClick);
            this.toolStrip.Items.Add(button);
            return button;
        }

        /// <summary>
        /// pictureBox is added before toolStrip, so the fill area is laid out in the space left by
        /// the docked toolbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.pictureBox = new PictureBox();
            this.SuspendLayout();
            // toolStrip
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.Font = Schemas.GetFont();
            this.buttonPrint = this.AddButton("&Drukuj...", "print.png", this.ButtonPrintClick);
            this.buttonSave = this.AddButton("&Zapisz...", "save.png", this.ButtonSaveClick);
            this.buttonMail = this.AddButton("&E-mail...", "www.png", this.ButtonMailClick);
            this.toolStrip.Items.Add(new ToolStripSeparator());
            this.buttonPrevious = this.AddButton("&Poprzednia", "poprzedni.png", this.ButtonPreviousClick);
            this.labelPage = new ToolStripLabel();
            this.toolStrip.Items.Add(this.labelPage);
            this.buttonNext = this.AddButton("&Następna", "nastepny.png", this.ButtonNextClick);
            this.toolStrip.Items.Add(new ToolStripSeparator());
            this.toolStrip.Items.Add(new ToolStripLabel("Orientacja:"));
            this.comboBoxOrientation = new ToolStripComboBox() { DropDownStyle = ComboBoxStyle.DropDownList };
            this.comboBoxOrientation.SelectedIndexChanged += new EventHandler(this.ComboBoxOrientationSelectedIndexChanged);
            this.toolStrip.Items.Add(this.comboBoxOrientation);
            this.toolStrip.Items.Add(new ToolStripSeparator());
            this.buttonClose = this.AddButton("Za&mknij", "close.png", this.ButtonCloseClick);
            // pictureBox
            this.pictureBox.BackColor = Color.Gray;
            this.pictureBox.Dock = DockStyle.Fill;
            this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            // FormPrint
            this.ClientSize = new Size(Schemas.Scale(800), Schemas.Scale(900));
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.toolStrip);
            this.Font = Schemas.GetFont();
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.WindowState = FormWindowState.Maximized;
            this.KeyDown += new KeyEventHandler(this.FormPrintKeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
