/*
 * Shows a report from a Galnevex.Library.Data.Reports object in two views: a grid bound to the
 * report's DataTable and a chart drawn into a bitmap, with a panel showing the sum underneath. The
 * Reports property has to be set before the form loads. The Load handler then copies the stored
 * report index, dates, period and sort order into the toolbar, builds the menus and calls Open.
 * Toolbar, calendar and menu handlers write the user's choice back into the Reports object and
 * call Open, which rebinds the grid and then calls RefreshChart to redraw the chart, headers,
 * scroll range and sum. The shared locked flag stops handlers from reacting to values the code
 * itself sets, and it keeps RefreshChart from drawing before setup is done.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    /// <summary>
    /// A report window built on FormView that adds its own toolbar, menus, table/chart tabs and sum
    /// panel.
    /// </summary>
    public class FormReports : FormView
    {
        /// <summary>
        /// The report set this window shows and edits. It is assigned through the Reports property
        /// and is read by almost every handler, so it must be set before Load runs.
        /// </summary>
        Galnevex.Library.Data.Reports reports;
        /// <summary>
        /// While true, the combo and text-box handlers return at once and RefreshChart draws
        /// nothing. It is set whenever controls are filled from code, so those changes don't loop
        /// back into the report or trigger extra Opens.
        /// </summary>
        private bool locked;
        private ToolStripMenuItem toolStripMenuItemTable;
        private ToolStripMenuItem toolStripMenuItemChart;
        private ToolStripMenuItem toolStripMenuItemType;
        /// <summary>
        /// The label that shows the formatted sum. It is created in Load as the second label of the
        /// sum panel and updated by each RefreshChart.
        /// </summary>
        private Label labelSum;
        private IContainer components;
        private ColumnHeader columnHeaderField;
        public ToolStrip toolStripSmall;
        public MenuStrip menuStrip;
        private ToolStripMenuItem toolStripMenuItemData;
        private ToolStripMenuItem toolStripMenuItemEdit;
        private ToolStripMenuItem toolStripMenuItemView;
        private ToolStripMenuItem toolStripMenuItemOptions;
        private ToolStripMenuItem toolStripMenuItemHelp;
        private TabControl tabControl;
        private TabPage tabPageTable;
        private TabPage tabPageChart;
        private ToolStripLabel toolStripLabelType;
        private ToolStripComboBox toolStripComboBoxType;
        DataGridView dataGridView;
        private Panel panelSumFrame;
        private Panel panelSum;
        private PictureBox pictureBox;
        private HScrollBar hScrollBar;
        private ToolStripComboBox toolStripComboBoxPeriod;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel toolStripLabelRange;
        private ToolStripTextBox toolStripTextBoxBeginDate;
        private ToolStripButton toolStripButtonBeginDate;
        private ToolStripLabel toolStripLabelRangeTo;
        private ToolStripTextBox toolStripTextBoxEndDate;
        private ToolStripButton toolStripButtonEndDate;
        private MonthCalendar monthCalendarEnd;
        private MonthCalendar monthCalendarBegin;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox toolStripComboBoxSort;
        private ToolStripComboBox toolStripComboBoxDirection;
        private Timer timer;
        private OpenFileDialog openFileDialog;

        /// <summary>
        /// Builds the controls, scales fonts, and attaches the copy/select context menu to the grid
        /// and the save/copy-image menu to the chart.
        /// </summary>
        public FormReports()
        {
            InitializeComponent();

            // One bitmap the size of the primary screen is made here and reused by every redraw;
            // RefreshChart passes the picture box's current size to PrepareChart separately.
            pictureBox.Image = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            this.DoubleBuffered = true;

            Schemas.FontScale(menuStrip);
            Schemas.FontScale(dataGridView);
            Schemas.ResizeFonts(toolStripSmall);
            Schemas.FontScale(tabControl);

            dataGridView.Font = new Font("Arial", (float)(9.0 * Schemas.Ratio), FontStyle.Regular);

            // Stays locked until Load has filled the toolbar, so resize or timer events before
            // then don't call RefreshChart with no report.
            locked = true;

            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            AddToolStripMenuItem(contextMenuStrip, "Kopiuj", "copy.png", CopyToClipboardClick, "Control, C");
            AddToolStripSeparator(contextMenuStrip);
            AddToolStripMenuItem(contextMenuStrip, "Zaznacz wszystko", "selectall.png", SelectAllClick, "Control, A");
            dataGridView.ContextMenuStrip = contextMenuStrip;

            contextMenuStrip = new ContextMenuStrip();
            AddToolStripMenuItem(contextMenuStrip, "Zapisz grafikę do...", "save.png", SaveToFileClick, "");
            AddToolStripMenuItem(contextMenuStrip, "Kopiuj grafikę do schowka", "copy.png", CopyToClipboardClick, "");
            pictureBox.ContextMenuStrip = contextMenuStrip;
        }

        /// <summary>
        /// Restores the selected tab (default 1, the chart) and whether the sum panel is visible.
        /// </summary>
        protected override void LoadSettings()
        {
            tabControl.SelectedIndex = Library.Data.Settings.ReadUserInt(Name, tabControl.Name, 1);
            panelSumFrame.Visible = Library.Data.Settings.ReadUserBool(Name, panelSumFrame.Name, true);
        }

        /// <summary>
        /// Saves the report's own settings, the tab, the sum-panel state and the widths of both
        /// grid columns. This assumes the grid has at least two columns, which the bound report
        /// table supplies.
        /// </summary>
        protected override void SaveSettings()
        {
            base.SaveSettings();
            reports.SaveSettings();

            Library.Data.Settings.WriteUserInt(Name, tabControl.Name, tabControl.SelectedIndex);
            Library.Data.Settings.WriteUserBool(Name, panelSumFrame.Name, panelSumFrame.Visible);

            Library.Data.Settings.WriteUserInt(Name, "Column0.Width", dataGridView.Columns[0].Width);
            Library.Data.Settings.WriteUserInt(Name, "Column1.Width", dataGridView.Columns[1].Width);
        }

        /// <summary>
        /// Fills the toolbar from the report while locked, then unlocks before the menus are built.
        /// It calls Open only after that, so the first load actually draws.
        /// </summary>
        private void FormReportsLoad(object sender, EventArgs e)
        {
            locked = true;

            toolStripButtonBeginDate.Image = Schemas.Image("calendar.png", 16, 16, true);
            toolStripButtonEndDate.Image = Schemas.Image("calendar.png", 16, 16, true);

            tabControl.ImageList = LastImageList;
            tabControl.ImageList.ImageSize = new Size(Schemas.Scale(16), Schemas.Scale(16));
            AddToImageList("table.png");
            AddToImageList("stats.png");

            toolStripSmall.Enabled = true;
            toolStripSmall.Visible = true;

            // A stored report index beyond the list of report types is reset to the first report
            // instead of being used out of range.
            if (reports.CurrentReportIndex >= toolStripComboBoxType.Items.Count)
            {
                reports.CurrentReportIndex = 0;
            }

            toolStripComboBoxType.SelectedIndex = reports.CurrentReportIndex;
            toolStripTextBoxBeginDate.Text = reports.BeginDate.ToString("yyyy-MM-dd");
            toolStripTextBoxEndDate.Text = reports.EndDate.ToString("yyyy-MM-dd");
            toolStripComboBoxPeriod.SelectedIndex = reports.Period;
            toolStripComboBoxSort.SelectedIndex = reports.Sort;
            toolStripComboBoxDirection.SelectedIndex = reports.Direction;
            // The combos above were set while locked, so none of their handlers called Open; the
            // single Open at the end of Load does the first load.
            locked = false;

            AddToolStripSeparator(toolStripSmall);
            AddToolStripButton(toolStripSmall, "D&rukuj", "Kliknij, aby wydrukować...", "print.png", PrintClick);
            AddToolStripButton(toolStripSmall, "&Pomoc", "Kliknij, aby dowiedzieć się więcej o tym oknie...", "help.png", HelpContextClick).Alignment = ToolStripItemAlignment.Right;

            AddToolStripMenuItem(toolStripMenuItemData, "D&rukuj...", "print.png", PrintClick, "P, Control");
            AddToolStripMenuSeparator(toolStripMenuItemData);
            AddToolStripMenuItem(toolStripMenuItemData, "&Eksport bazy danych...", "export.png", ExportClick, "E, Control");
            AddToolStripMenuItem(toolStripMenuItemData, "&Import bazy danych...", "import.png", ImportClick, "I, Control");
            AddToolStripMenuSeparator(toolStripMenuItemData);
            AddToolStripMenuItem(toolStripMenuItemData, "Aktywuj program...", "register.png", RegisterClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemData);
            AddToolStripMenuItem(toolStripMenuItemData, "&Zamknij", "close.png", CloseClick, "F4, Alt");

            AddToolStripMenuItem(toolStripMenuItemEdit, "&Kopiuj", "copy.png", CopyToClipboardClick, "C, Control");
            AddToolStripMenuSeparator(toolStripMenuItemEdit);
            AddToolStripMenuItem(toolStripMenuItemEdit, "Z&aznacz wszystko", "selectall.png", SelectAllClick, "A, Control");

            // One checkable item is added per report type. Each item's Tag holds its position
            // (Count - 1 right after it is added), which is the matching combo index.
            toolStripMenuItemType = AddToolStripMenuItem(toolStripMenuItemView, "Rodzaj zestawienia", null, null, "");
            foreach (var reportTitle in Galnevex.Library.Data.Reports.ReportsList)
            {
                ToolStripMenuItem toolStripMenuItem = toolStripMenuItemType.DropDownItems.Add(reportTitle.ToString()) as ToolStripMenuItem;
                toolStripMenuItem.CheckOnClick = true;
                toolStripMenuItem.Checked = toolStripMenuItemType.DropDownItems.Count - 1 == reports.CurrentReportIndex;
                toolStripMenuItem.Tag = toolStripMenuItemType.DropDownItems.Count - 1;
                toolStripMenuItem.Click += ToolStripMenuItemTypeChanged;
            }

            AddToolStripMenuSeparator(toolStripMenuItemView);

            toolStripMenuItemTable = AddToolStripMenuItem(toolStripMenuItemView, "Tabela", null, TabPageChange, "Alt, T");
            toolStripMenuItemTable.CheckOnClick = true;
            toolStripMenuItemTable.Checked = tabControl.SelectedIndex == 0;
            toolStripMenuItemChart = AddToolStripMenuItem(toolStripMenuItemView, "Wykres", null, TabPageChange, "Alt, W");
            toolStripMenuItemChart.CheckOnClick = true;
            toolStripMenuItemChart.Checked = tabControl.SelectedIndex == 1;

            AddToolStripMenuSeparator(toolStripMenuItemView);

            ToolStripMenuItem miPanel = AddToolStripMenuItem(toolStripMenuItemView, "Pokazuj panel sum", null, ShowSumClick, "");
            miPanel.CheckOnClick = true;
            miPanel.Checked = panelSumFrame.Visible;

            AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - Spis &treści...", "help.png", HelpClick, "F1");
            AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - " + reports.Title, "help.png", HelpContextClick, "Alt, F1");
            AddToolStripMenuItem(toolStripMenuItemHelp, "Pomoc - FAQ", "help.png", HelpFAQClick, "Alt, F");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "Idź do strony &www producenta programu...", "www.png", GoToWebsiteClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "Zamów usługi &dodatkowe...", "extensions.png", BuyExtensionsClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "Zaproponuj &nową funkcjonalność...", "proposition.png", SuggestNewOptionClick, "");
            AddToolStripMenuItem(toolStripMenuItemHelp, "Zgłoś &błąd...", "bug.png", ReportMistakeClick, "");
            AddToolStripMenuSeparator(toolStripMenuItemHelp);
            AddToolStripMenuItem(toolStripMenuItemHelp, "O &programie...", "about.png", AboutClick, "Alt, A");

            // The helpers below place their controls in panelSum. The second label starts at 0,00
            // and becomes labelSum.
            LastParentControl = panelSum;
            AddPictureBox(12, 12, "calculator.png", 32, 32);
            AddLabelLeft(LastPictureBox.Left + LastPictureBox.Width + 8, 12, "Suma:");
            AddLabelLeft(LastLabel.Left, LastLabel.Top + LastLabel.Height, "0,00");
            labelSum = LastLabel;
            labelSum.Font = new Font(Font.FontFamily, Schemas.TextScale(13), FontStyle.Bold);

            // Open binds the DataTable, and the grid only has columns after that. This is why the
            // saved widths (default 480 and 160) are applied after it.
            Open();

            dataGridView.Columns[0].Width = Library.Data.Settings.ReadUserInt(Name, "Column0.Width", 480);
            dataGridView.Columns[1].Width = Library.Data.Settings.ReadUserInt(Name, "Column1.Width", 160);
        }

        /// <summary>
        /// Checks only the clicked report-type item. Setting the combo index then raises
        /// ToolStripComboBoxTypeSelectedIndexChanged, which opens the chosen report.
        /// </summary>
        private void ToolStripMenuItemTypeChanged(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem toolStripMenuItem in toolStripMenuItemType.DropDownItems)
            {
                toolStripMenuItem.Checked = sender == toolStripMenuItem;
            }

            toolStripComboBoxType.SelectedIndex = (int)(sender as ToolStripMenuItem).Tag;
        }

        /// <summary>
        /// Makes the combo's choice the current report, syncs the menu checks to it and reopens. It
        /// is ignored while locked.
        /// </summary>
        private void ToolStripComboBoxTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (locked)
            {
                return;
            }

            reports.CurrentReportIndex = toolStripComboBoxType.SelectedIndex;

            foreach (object o in toolStripMenuItemType.DropDownItems)
            {
                (o as ToolStripMenuItem).Checked = false;
            }

            (toolStripMenuItemType.DropDownItems[toolStripComboBoxType.SelectedIndex] as ToolStripMenuItem).Checked = true;

            Open();
        }

        /// <summary>
        /// Selects the table tab for the Table item and the chart tab for anything else, and keeps
        /// both menu checks in step.
        /// </summary>
        private void TabPageChange(object sender, EventArgs e)
        {
            if (sender == toolStripMenuItemTable)
            {
                tabControl.SelectedIndex = 0;
                toolStripMenuItemTable.Checked = true;
                toolStripMenuItemChart.Checked = false;
            }
            else
            {
                tabControl.SelectedIndex = 1;
                toolStripMenuItemTable.Checked = false;
                toolStripMenuItemChart.Checked = true;
            }

            RefreshChart();
        }

        /// <summary>
        /// The menu item toggles its own check on click, so its new state decides the panel's
        /// visibility; the chart is redrawn for the changed space.
        /// </summary>
        private void ShowSumClick(object sender, EventArgs e)
        {
            panelSumFrame.Visible = (sender as ToolStripMenuItem).Checked;
            RefreshChart();
        }

        /// <summary>
        /// Reloads the current report and rebinds the grid while keeping the user's column widths.
        /// </summary>
        private void Open()
        {
            int w1 = -1;
            int w2 = -1;

            // Widths are kept only when there are exactly two columns before rebinding and both
            // are positive afterwards. On the first open there are no columns yet, so w1 and w2
            // stay -1 and nothing is restored.
            if (dataGridView.Columns.Count == 2)
            {
                w1 = dataGridView.Columns[0].Width;
                w2 = dataGridView.Columns[1].Width;
            }

            reports.Open();
            dataGridView.DataSource = reports.Report.DataTable;
            // Marks the newly opened report for its first draw before RefreshChart renders it.
            reports.Report.FirstDraw = true;
            RefreshChart();

            if (dataGridView.Columns.Count == 2 && w1 > 0 && w2 > 0)
            {
                dataGridView.Columns[0].Width = w1;
                dataGridView.Columns[1].Width = w2;
            }
        }

        /// <summary>
        /// Redraws the chart into the shared bitmap and syncs the grid headers, cell formats,
        /// sort-combo labels, scroll bar and sum with the current report. It does nothing while
        /// locked or with no report.
        /// </summary>
        private void RefreshChart()
        {
            if (locked || reports == null)
            {
                return;
            }

            // The scroll position is passed in before drawing. The scroll range is read back
            // afterwards, because PrepareChart is the step that sets ScrollMin, ScrollMax and
            // ScrollVisible for the current data.
            reports.Report.ScrollValue = hScrollBar.Value;
            reports.Report.PrepareChart(pictureBox.Image, pictureBox.Width, pictureBox.Height);

            dataGridView.Columns[0].HeaderText = reports.Report.DescriptionColumnTitle;

            // A date in the first column is shown as yyyy-MM-dd; for any other type the format is
            // cleared so a date format from the previous report isn't kept.
            if (reports.Report.DataTable.Columns[0].DataType == typeof(DateTime))
            {
                dataGridView.Columns[0].DefaultCellStyle.Format = "yyyy-MM-dd";
            }
            else
            {
                dataGridView.Columns[0].DefaultCellStyle.Format = "";
            }

            dataGridView.Columns[1].HeaderText = reports.Report.ValueColumnTitle;
            dataGridView.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dataGridView.Columns[1].DefaultCellStyle.Format = "F2";

            // The sort handler is detached while its two labels are replaced with the report's
            // column titles, so any selection event this causes doesn't call Open, which would
            // redraw again.
            toolStripComboBoxSort.SelectedIndexChanged -= ToolStripComboBoxSortSelectedIndexChanged;
            toolStripComboBoxSort.Items[0] = reports.Report.DescriptionColumnTitle;
            toolStripComboBoxSort.Items[1] = reports.Report.ValueColumnTitle;
            toolStripComboBoxSort.SelectedIndexChanged += ToolStripComboBoxSortSelectedIndexChanged;

            hScrollBar.Minimum = reports.Report.ScrollMin;
            hScrollBar.Maximum = reports.Report.ScrollMax;
            hScrollBar.Visible = reports.Report.ScrollVisible;

            pictureBox.Refresh();

            labelSum.Text = Library.Data.Utils.ToCurrencyString(reports.Sum, 2) + " " + reports.Unit;
        }

        /// <summary>
        /// Sizes the report-type combo to the toolbar width left over by the other items, minus 30.
        /// For example, with a 1760 px strip and 900 px of other items, 830 is capped at 450. A
        /// result below Scale(200) is raised to it, and this lower bound is applied last, so it
        /// wins over the cap.
        /// </summary>
        private void FormReportsResize(object sender, EventArgs e)
        {
            int itemsWidth = 0;

            foreach (ToolStripItem item in toolStripSmall.Items)
            {
                if (item != toolStripComboBoxType)
                {
                    itemsWidth += item.Width;
                }
            }

            int w = toolStripSmall.Width - itemsWidth - 30;

            if (w > 450)
            {
                w = 450;
            }
            w = Math.Max(w, Schemas.Scale(200));

            toolStripComboBoxType.Size = new Size(w, toolStripComboBoxType.Size.Height);

            RefreshChart();
        }

        private void HScrollBarScroll(object sender, ScrollEventArgs e)
        {
            RefreshChart();
        }

        /// <summary>
        /// Paints a gradient on column headers and on the first selected row, then lets the grid
        /// paint the remaining parts on top.
        /// </summary>
        private void CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            dataGridView.SuspendLayout();

            string name = dataGridView.Columns[e.ColumnIndex].DataPropertyName;

            // Row -1 is the header row. The 1 px wide rectangle only sets the gradient's bounds
            // for the fill of the whole cell; its x minus one gives the grey divider line drawn at
            // the header's left edge.
            if (e.RowIndex == -1)
            {
                Rectangle rectangle = new Rectangle(e.CellBounds.X, e.CellBounds.Y, 1, e.CellBounds.Height);
                using (LinearGradientBrush lgb = new LinearGradientBrush(rectangle, Color.White, Color.LightGray, 90))
                using (Pen pen = new Pen(Color.FromArgb(190, 190, 190)))
                {
                    e.Graphics.FillRectangle(lgb, e.CellBounds);
                    e.Graphics.DrawLine(pen, rectangle.X - 1, rectangle.Y, rectangle.X - 1, rectangle.Y + rectangle.Height);
                }
                e.Paint(e.ClipBounds, DataGridViewPaintParts.ContentForeground);
                e.Handled = true;
            }

            // Only SelectedRows[0] gets the blue gradient, so with several rows selected the
            // others use the grid's default selection painting.
            if (e.RowIndex >= 0 && dataGridView.SelectedRows.Count > 0 && e.RowIndex == dataGridView.SelectedRows[0].Index)
            {
                Rectangle rectangle = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width, e.CellBounds.Height);
                using (LinearGradientBrush lgb = new LinearGradientBrush(rectangle, Color.FromArgb(55, 165, 255), Color.FromArgb(0, 120, 215), 90))
                {
                    e.Graphics.FillRectangle(lgb, rectangle);
                }
                e.Paint(e.ClipBounds, DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);
                e.Handled = true;
            }

            dataGridView.ResumeLayout();
        }

        /// <summary>
        /// Applying a period changes the report's begin and end dates. These are written to the
        /// text boxes while locked, so the date TextChanged handler doesn't react to them, and then
        /// the report is reopened once.
        /// </summary>
        private void ToolStripComboBoxPeriodSelectedIndexChanged(object sender, EventArgs e)
        {
            if (locked)
            {
                return;
            }

            locked = true;
            reports.Period = toolStripComboBoxPeriod.SelectedIndex;
            toolStripTextBoxBeginDate.Text = reports.BeginDate.ToString("yyyy-MM-dd");
            toolStripTextBoxEndDate.Text = reports.EndDate.ToString("yyyy-MM-dd");
            locked = false;
            Open();
        }

        /// <summary>
        /// The date boxes are read-only, so their text changes come from code. The handler passes
        /// the report's stored dates through ToDateTime, sets the period combo to reports.Period
        /// and reopens, all inside a lock so the period handler stays quiet.
        /// </summary>
        private void ToolStripTextBoxDateTextChanged(object sender, EventArgs e)
        {
            if (locked)
            {
                return;
            }

            locked = true;
            reports.BeginDate = Library.Data.Utils.ToDateTime(reports.BeginDate);
            reports.EndDate = Library.Data.Utils.ToDateTime(reports.EndDate);
            toolStripComboBoxPeriod.SelectedIndex = reports.Period;
            locked = false;
            Open();
        }

        /// <summary>
        /// Setting this assigns the report set, uses its title as the window caption and fills the
        /// report-type and period combos. It must happen before the form's Load event.
        /// </summary>
        public Galnevex.Library.Data.Reports Reports
        {
            get
            {
                return reports;
            }
            set
            {
                reports = value;
                Text = reports.Title;
                toolStripComboBoxType.Items.Clear();
                toolStripComboBoxType.Items.AddRange(Galnevex.Library.Data.Reports.ReportsList);
                // The period list is added without clearing first, so setting Reports a second
                // time would append the periods again.
                toolStripComboBoxPeriod.Items.AddRange(reports.PeriodList);
            }
        }

        /// <summary>
        /// Hides the end calendar and shows the begin calendar on whichever tab is selected,
        /// starting at the date in the begin box. Both calendars are created on the table tab, so
        /// they are moved here to appear over the chart as well.
        /// </summary>
        private void ToolStripButtonBeginDateClick(object sender, EventArgs e)
        {
            monthCalendarEnd.Visible = false;
            monthCalendarEnd.Enabled = false;
            monthCalendarBegin.Parent = tabControl.SelectedTab;
            monthCalendarBegin.SelectionStart = Library.Data.Utils.ToDateTime(toolStripTextBoxBeginDate.Text);
            monthCalendarBegin.Visible = true;
            monthCalendarBegin.Enabled = true;
            monthCalendarBegin.BringToFront();
        }

        /// <summary>
        /// Mirrors ToolStripButtonBeginDateClick for the end date, hiding the begin calendar so
        /// only one is open.
        /// </summary>
        private void ToolStripButtonEndDateClick(object sender, EventArgs e)
        {
            monthCalendarBegin.Visible = false;
            monthCalendarBegin.Enabled = false;
            monthCalendarEnd.Parent = tabControl.SelectedTab;
            monthCalendarEnd.SelectionStart = Library.Data.Utils.ToDateTime(toolStripTextBoxEndDate.Text);
            monthCalendarEnd.Visible = true;
            monthCalendarEnd.Enabled = true;
            monthCalendarEnd.BringToFront();
        }

        /// <summary>
        /// Writes the picked day to the begin box, reparses both boxes into the report and shows
        /// the report's resulting period. All of this runs locked so the text and period handlers
        /// stay quiet, and the report is reopened once at the end.
        /// </summary>
        private void MonthCalendarBeginDateSelected(object sender, DateRangeEventArgs e)
        {
            locked = true;
            monthCalendarBegin.Visible = false;
            monthCalendarBegin.Enabled = false;
            toolStripTextBoxBeginDate.Text = monthCalendarBegin.SelectionStart.ToString("yyyy-MM-dd");
            reports.BeginDate = Library.Data.Utils.ToDateTime(toolStripTextBoxBeginDate.Text);
            reports.EndDate = Library.Data.Utils.ToDateTime(toolStripTextBoxEndDate.Text);
            toolStripComboBoxPeriod.SelectedIndex = reports.Period;
            locked = false;
            Open();
        }

        /// <summary>
        /// Same steps as MonthCalendarBeginDateSelected, but the picked day goes into the end box.
        /// </summary>
        private void MonthCalendarEndDateSelected(object sender, DateRangeEventArgs e)
        {
            locked = true;
            monthCalendarEnd.Visible = false;
            monthCalendarEnd.Enabled = false;
            toolStripTextBoxEndDate.Text = monthCalendarEnd.SelectionStart.ToString("yyyy-MM-dd");
            reports.BeginDate = Library.Data.Utils.ToDateTime(toolStripTextBoxBeginDate.Text);
            reports.EndDate = Library.Data.Utils.ToDateTime(toolStripTextBoxEndDate.Text);
            toolStripComboBoxPeriod.SelectedIndex = reports.Period;
            locked = false;
            Open();
        }

        /// <summary>
        /// Shared by the sort-column and direction combos. Both values are read each time, so
        /// changing either one applies the pair together.
        /// </summary>
        private void ToolStripComboBoxSortSelectedIndexChanged(object sender, EventArgs e)
        {
            if (locked)
            {
                return;
            }

            reports.Sort = toolStripComboBoxSort.SelectedIndex;
            reports.Direction = toolStripComboBoxDirection.SelectedIndex;

            Open();
        }

        /// <summary>
        /// Each activation starts the 1 ms timer, so the chart is redrawn once shortly after the
        /// window comes to the front.
        /// </summary>
        private void FormReportsActivated(object sender, EventArgs e)
        {
            timer.Enabled = true;
        }

        /// <summary>
        /// The timer is turned off first so it works as a one-shot. It is also enabled in the
        /// designer, so one redraw is attempted after construction, which the locked check skips.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            timer.Enabled = false;

            RefreshChart();
        }

        private void PrintClick(object sender, EventArgs e)
        {
            new FormPrint(reports.PrintItem).Open();
        }

        private void CloseClick(object sender, EventArgs e)
        {
            CloseViewWindow();
        }

        /// <summary>
        /// Builds tab-separated text, a header line and then one line per selected row in
        /// SelectedRows order, with CRLF line ends, and puts it on the clipboard.
        /// </summary>
        private void CopyClick(object sender, EventArgs e)
        {
            string text = "";

            text += dataGridView.Columns[0].HeaderText;
            text += "\t";
            text += dataGridView.Columns[1].HeaderText;
            text += "\r\n";

            for (int i = 0; i < dataGridView.SelectedRows.Count; i++)
            {
                // Date cells go through ToDateString. Other values use ToString, and a null cell
                // becomes an empty field.
                if (dataGridView.SelectedRows[i].Cells[0].Value is DateTime)
                {
                    text += Library.Data.Utils.ToDateString(dataGridView.SelectedRows[i].Cells[0].Value);
                }
                else
                {
                    text += dataGridView.SelectedRows[i].Cells[0].Value?.ToString();
                }

                text += "\t";
                // Values are formatted to two decimals with a dot, which is then swapped for a
                // comma; for example, if the call returns 1234.50, the clipboard gets 1234,50.
                text += Library.Data.Utils.ToDoubleStringDot(dataGridView.SelectedRows[i].Cells[1].Value, 2).Replace(".", ",");
                text += "\r\n";
            }

            Clipboard.SetText(text);
        }

        private void SelectAllClick(object sender, EventArgs e)
        {
            dataGridView.SelectAll();
        }

        /// <summary>
        /// The menu items only exist after Load, and LoadSettings can change the tab before that,
        /// so syncing and redrawing are skipped until they are built.
        /// </summary>
        private void TabControlSelectedIndexChanged(object sender, EventArgs e)
        {
            if (toolStripMenuItemTable != null && toolStripMenuItemChart != null)
            {
                toolStripMenuItemTable.Checked = tabControl.SelectedIndex == 0;
                toolStripMenuItemChart.Checked = tabControl.SelectedIndex == 1;
                RefreshChart();
            }
        }

        private void DataGridViewAllowUserToResizeColumnsChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Saves the whole chart bitmap, which is the size of the screen, in the format chosen by
        /// the file extension. The extension is matched case-insensitively, and any other extension
        /// shows an error instead of writing a file.
        /// </summary>
        private void SaveToFileClick(object sender, EventArgs e)
        {
            string fileName = Library.Data.Controller.SaveFileBox("Zapisz wykres", "Portable Network Graphics (*.png)|*.png|Joint Photographic Experts Group (*.jpg)|*.jpg|Graphics Interchange Format (*.gif)|*.gif|Bitmap (*.bmp)|*.bmp", "png", reports.Title);

            if (!string.IsNullOrEmpty(fileName))
            {
                switch (Path.GetExtension(fileName).ToLower())
                {
                    case ".png": pictureBox.Image.Save(fileName, System.Drawing.Imaging.ImageFormat.Png); break;
                    case ".jpg": pictureBox.Image.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                    case ".gif": pictureBox.Image.Save(fileName, System.Drawing.Imaging.ImageFormat.Gif); break;
                    case ".bmp": pictureBox.Image.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp); break;
                    default: Library.Data.Controller.Error("Nieobsługiwany format."); break;
                }
            }
        }

        /// <summary>
        /// Used by both context menus and the Edit menu: on the chart tab (index 1) the bitmap is
        /// copied, otherwise the selected grid rows are copied as text.
        /// </summary>
        private void CopyToClipboardClick(object sender, EventArgs e)
        {
            if (tabControl.SelectedIndex == 1)
            {
                Clipboard.SetImage(pictureBox.Image);
            }
            else
            {
                CopyClick(sender, e);
            }
        }

        /// <summary>
        /// Releases the components container, which owns the timer, before the base form is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls. The toolbar and menu start disabled and hidden, and
        /// Load enables and shows the toolbar. The grid selects whole rows and is edited only by
        /// code; the calendars are hidden until a date button or date box is clicked. The timer is
        /// enabled with a 1 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            columnHeaderField = new ColumnHeader();
            toolStripSmall = new ToolStrip();
            toolStripLabelType = new ToolStripLabel();
            toolStripComboBoxType = new ToolStripComboBox();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripLabelRange = new ToolStripLabel();
            toolStripTextBoxBeginDate = new ToolStripTextBox();
            toolStripButtonBeginDate = new ToolStripButton();
            toolStripLabelRangeTo = new ToolStripLabel();
            toolStripTextBoxEndDate = new ToolStripTextBox();
            toolStripButtonEndDate = new ToolStripButton();
            toolStripComboBoxPeriod = new ToolStripComboBox();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripLabel1 = new ToolStripLabel();
            toolStripComboBoxSort = new ToolStripComboBox();
            toolStripComboBoxDirection = new ToolStripComboBox();
            menuStrip = new MenuStrip();
            toolStripMenuItemData = new ToolStripMenuItem();
            toolStripMenuItemEdit = new ToolStripMenuItem();
            toolStripMenuItemView = new ToolStripMenuItem();
            toolStripMenuItemOptions = new ToolStripMenuItem();
            toolStripMenuItemHelp = new ToolStripMenuItem();
            tabControl = new TabControl();
            tabPageTable = new TabPage();
            monthCalendarEnd = new MonthCalendar();
            monthCalendarBegin = new MonthCalendar();
            dataGridView = new DataGridView();
            tabPageChart = new TabPage();
            pictureBox = new PictureBox();
            hScrollBar = new HScrollBar();
            panelSumFrame = new Panel();
            panelSum = new Panel();
            timer = new Timer(components);
            openFileDialog = new OpenFileDialog();
            toolStripSmall.SuspendLayout();
            menuStrip.SuspendLayout();
            tabControl.SuspendLayout();
            tabPageTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView).BeginInit();
            tabPageChart.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox).BeginInit();
            panelSumFrame.SuspendLayout();
            SuspendLayout();
            // 
            // columnHeaderField
            // 
            columnHeaderField.Text = "";
            // 
            // toolStripSmall
            // 
            toolStripSmall.Enabled = false;
            toolStripSmall.GripStyle = ToolStripGripStyle.Hidden;
            toolStripSmall.ImageScalingSize = new System.Drawing.Size(20, 20);
            toolStripSmall.Items.AddRange(new ToolStripItem[] { toolStripLabelType, toolStripComboBoxType, toolStripSeparator1, toolStripLabelRange, toolStripTextBoxBeginDate, toolStripButtonBeginDate, toolStripLabelRangeTo, toolStripTextBoxEndDate, toolStripButtonEndDate, toolStripComboBoxPeriod, toolStripSeparator2, toolStripLabel1, toolStripComboBoxSort, toolStripComboBoxDirection });
            toolStripSmall.Location = new System.Drawing.Point(0, 0);
            toolStripSmall.Name = "toolStripSmall";
            toolStripSmall.Size = new System.Drawing.Size(1760, 31);
            toolStripSmall.TabIndex = 8;
            toolStripSmall.Visible = false;
            // 
            // toolStripLabelType
            // 
            toolStripLabelType.Name = "toolStripLabelType";
            toolStripLabelType.Size = new System.Drawing.Size(105, 28);
            toolStripLabelType.Text = "Rodzaj zestawienia";
            // 
            // toolStripComboBoxType
            // 
            toolStripComboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxType.Font = new Font("Segoe UI", 9F);
            toolStripComboBoxType.Name = "toolStripComboBoxType";
            toolStripComboBoxType.Size = new System.Drawing.Size(265, 31);
            toolStripComboBoxType.SelectedIndexChanged += ToolStripComboBoxTypeSelectedIndexChanged;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripLabelRange
            // 
            toolStripLabelRange.Name = "toolStripLabelRange";
            toolStripLabelRange.Size = new System.Drawing.Size(78, 28);
            toolStripLabelRange.Text = "Zakres dat od";
            // 
            // toolStripTextBoxBeginDate
            // 
            toolStripTextBoxBeginDate.BackColor = SystemColors.Window;
            toolStripTextBoxBeginDate.Font = new Font("Segoe UI", 9F);
            toolStripTextBoxBeginDate.Name = "toolStripTextBoxBeginDate";
            toolStripTextBoxBeginDate.ReadOnly = true;
            toolStripTextBoxBeginDate.Size = new System.Drawing.Size(105, 31);
            toolStripTextBoxBeginDate.Control.MinimumSize = new System.Drawing.Size(105, 0);
            toolStripTextBoxBeginDate.TextChanged += ToolStripTextBoxDateTextChanged;
            toolStripTextBoxBeginDate.Click += ToolStripButtonBeginDateClick;
            // 
            // toolStripButtonBeginDate
            // 
            toolStripButtonBeginDate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonBeginDate.ImageTransparentColor = Color.Magenta;
            toolStripButtonBeginDate.Name = "toolStripButtonBeginDate";
            toolStripButtonBeginDate.Size = new System.Drawing.Size(23, 28);
            toolStripButtonBeginDate.ToolTipText = "Wybierz początkowy zakres dat";
            toolStripButtonBeginDate.Click += ToolStripButtonBeginDateClick;
            // 
            // toolStripLabelRangeTo
            // 
            toolStripLabelRangeTo.Name = "toolStripLabelRangeTo";
            toolStripLabelRangeTo.Size = new System.Drawing.Size(21, 28);
            toolStripLabelRangeTo.Text = "do";
            // 
            // toolStripTextBoxEndDate
            // 
            toolStripTextBoxEndDate.BackColor = SystemColors.Window;
            toolStripTextBoxEndDate.Font = new Font("Segoe UI", 9F);
            toolStripTextBoxEndDate.Name = "toolStripTextBoxEndDate";
            toolStripTextBoxEndDate.ReadOnly = true;
            toolStripTextBoxEndDate.Size = new System.Drawing.Size(105, 31);
            toolStripTextBoxEndDate.Control.MinimumSize = new System.Drawing.Size(105, 0);
            toolStripTextBoxEndDate.TextChanged += ToolStripTextBoxDateTextChanged;
            toolStripTextBoxEndDate.Click += ToolStripButtonEndDateClick;
            // 
            // toolStripButtonEndDate
            // 
            toolStripButtonEndDate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonEndDate.ImageTransparentColor = Color.Magenta;
            toolStripButtonEndDate.Name = "toolStripButtonEndDate";
            toolStripButtonEndDate.Size = new System.Drawing.Size(23, 28);
            toolStripButtonEndDate.ToolTipText = "Wybierz końcowy zakres dat";
            toolStripButtonEndDate.Click += ToolStripButtonEndDateClick;
            // 
            // toolStripComboBoxPeriod
            // 
            toolStripComboBoxPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxPeriod.Font = new Font("Segoe UI", 9F);
            toolStripComboBoxPeriod.Name = "toolStripComboBoxPeriod";
            toolStripComboBoxPeriod.Size = new System.Drawing.Size(145, 31);
            toolStripComboBoxPeriod.SelectedIndexChanged += ToolStripComboBoxPeriodSelectedIndexChanged;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripLabel1
            // 
            toolStripLabel1.Name = "toolStripLabel1";
            toolStripLabel1.Size = new System.Drawing.Size(108, 28);
            toolStripLabel1.Text = "Sortowanie według";
            // 
            // toolStripComboBoxSort
            // 
            toolStripComboBoxSort.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxSort.Font = new Font("Segoe UI", 9F);
            toolStripComboBoxSort.Items.AddRange(new object[] { "Kolumna 1", "Kolumna 2" });
            toolStripComboBoxSort.Name = "toolStripComboBoxSort";
            toolStripComboBoxSort.Size = new System.Drawing.Size(100, 31);
            toolStripComboBoxSort.SelectedIndexChanged += ToolStripComboBoxSortSelectedIndexChanged;
            // 
            // toolStripComboBoxDirection
            // 
            toolStripComboBoxDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxDirection.Font = new Font("Segoe UI", 9F);
            toolStripComboBoxDirection.Items.AddRange(new object[] { "rosnąco", "malejąco" });
            toolStripComboBoxDirection.Name = "toolStripComboBoxDirection";
            toolStripComboBoxDirection.Size = new System.Drawing.Size(100, 31);
            toolStripComboBoxDirection.SelectedIndexChanged += ToolStripComboBoxSortSelectedIndexChanged;
            // 
            // menuStrip
            // 
            menuStrip.Enabled = false;
            menuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            menuStrip.Items.AddRange(new ToolStripItem[] { toolStripMenuItemData, toolStripMenuItemEdit, toolStripMenuItemView, toolStripMenuItemOptions, toolStripMenuItemHelp });
            menuStrip.Location = new System.Drawing.Point(0, 0);
            menuStrip.Name = "menuStrip";
            menuStrip.Padding = new Padding(8, 2, 0, 2);
            menuStrip.RenderMode = ToolStripRenderMode.System;
            menuStrip.Size = new System.Drawing.Size(1760, 30);
            menuStrip.TabIndex = 9;
            menuStrip.Visible = false;
            // 
            // toolStripMenuItemData
            // 
            toolStripMenuItemData.Name = "toolStripMenuItemData";
            toolStripMenuItemData.Size = new System.Drawing.Size(46, 26);
            toolStripMenuItemData.Text = "&Dane";
            // 
            // toolStripMenuItemEdit
            // 
            toolStripMenuItemEdit.Name = "toolStripMenuItemEdit";
            toolStripMenuItemEdit.Size = new System.Drawing.Size(53, 26);
            toolStripMenuItemEdit.Text = "&Edycja";
            // 
            // toolStripMenuItemView
            // 
            toolStripMenuItemView.Name = "toolStripMenuItemView";
            toolStripMenuItemView.Size = new System.Drawing.Size(53, 26);
            toolStripMenuItemView.Text = "&Widok";
            // 
            // toolStripMenuItemOptions
            // 
            toolStripMenuItemOptions.Enabled = false;
            toolStripMenuItemOptions.Name = "toolStripMenuItemOptions";
            toolStripMenuItemOptions.Size = new System.Drawing.Size(50, 26);
            toolStripMenuItemOptions.Text = "&Opcje";
            toolStripMenuItemOptions.Visible = false;
            // 
            // toolStripMenuItemHelp
            // 
            toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
            toolStripMenuItemHelp.Size = new System.Drawing.Size(57, 26);
            toolStripMenuItemHelp.Text = "&Pomoc";
            // 
            // tabControl
            // 
            tabControl.Alignment = TabAlignment.Bottom;
            tabControl.Controls.Add(tabPageTable);
            tabControl.Controls.Add(tabPageChart);
            tabControl.Dock = DockStyle.Fill;
            tabControl.Location = new System.Drawing.Point(0, 0);
            tabControl.Margin = new Padding(0);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new System.Drawing.Size(1760, 488);
            tabControl.TabIndex = 10;
            tabControl.SelectedIndexChanged += TabControlSelectedIndexChanged;
            // 
            // tabPageTable
            // 
            tabPageTable.Controls.Add(monthCalendarEnd);
            tabPageTable.Controls.Add(monthCalendarBegin);
            tabPageTable.Controls.Add(dataGridView);
            tabPageTable.ImageIndex = 0;
            tabPageTable.Location = new System.Drawing.Point(4, 4);
            tabPageTable.Margin = new Padding(0);
            tabPageTable.Name = "tabPageTable";
            tabPageTable.Size = new System.Drawing.Size(1752, 459);
            tabPageTable.TabIndex = 0;
            tabPageTable.Text = "Tabela";
            tabPageTable.UseVisualStyleBackColor = true;
            // 
            // monthCalendarEnd
            // 
            monthCalendarEnd.Enabled = false;
            monthCalendarEnd.Location = new System.Drawing.Point(556, 0);
            monthCalendarEnd.Margin = new Padding(12, 11, 12, 11);
            monthCalendarEnd.MaxSelectionCount = 1;
            monthCalendarEnd.Name = "monthCalendarEnd";
            monthCalendarEnd.TabIndex = 24;
            monthCalendarEnd.Visible = false;
            monthCalendarEnd.DateSelected += MonthCalendarEndDateSelected;
            // 
            // monthCalendarBegin
            // 
            monthCalendarBegin.Enabled = false;
            monthCalendarBegin.Location = new System.Drawing.Point(361, 0);
            monthCalendarBegin.Margin = new Padding(12, 11, 12, 11);
            monthCalendarBegin.MaxSelectionCount = 1;
            monthCalendarBegin.Name = "monthCalendarBegin";
            monthCalendarBegin.TabIndex = 23;
            monthCalendarBegin.Visible = false;
            monthCalendarBegin.DateSelected += MonthCalendarBeginDateSelected;
            // 
            // dataGridView
            // 
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.AllowUserToResizeColumns = true;
            dataGridView.BackgroundColor = SystemColors.Window;
            dataGridView.BorderStyle = BorderStyle.None;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            dataGridView.GridColor = SystemColors.Control;
            dataGridView.Location = new System.Drawing.Point(0, 0);
            dataGridView.Margin = new Padding(4, 4, 4, 4);
            dataGridView.Name = "dataGridView";
            dataGridView.RowHeadersVisible = false;
            dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView.Size = new System.Drawing.Size(1752, 459);
            dataGridView.TabIndex = 22;
            dataGridView.CellPainting += CellPainting;
            dataGridView.AllowUserToResizeColumnsChanged += DataGridViewAllowUserToResizeColumnsChanged;
            // 
            // tabPageChart
            // 
            tabPageChart.Controls.Add(pictureBox);
            tabPageChart.Controls.Add(hScrollBar);
            tabPageChart.ImageIndex = 1;
            tabPageChart.Location = new System.Drawing.Point(4, 4);
            tabPageChart.Margin = new Padding(0);
            tabPageChart.Name = "tabPageChart";
            tabPageChart.Size = new System.Drawing.Size(1752, 530);
            tabPageChart.TabIndex = 1;
            tabPageChart.Text = "Wykres";
            tabPageChart.UseVisualStyleBackColor = true;
            // 
            // pictureBox
            // 
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.Location = new System.Drawing.Point(0, 0);
            pictureBox.Margin = new Padding(4, 4, 4, 4);
            pictureBox.Name = "pictureBox";
            pictureBox.Size = new System.Drawing.Size(1752, 513);
            pictureBox.TabIndex = 2;
            pictureBox.TabStop = false;
            // 
            // hScrollBar
            // 
            hScrollBar.Dock = DockStyle.Bottom;
            hScrollBar.Location = new System.Drawing.Point(0, 513);
            hScrollBar.Name = "hScrollBar";
            hScrollBar.Size = new System.Drawing.Size(1752, 17);
            hScrollBar.TabIndex = 1;
            hScrollBar.Scroll += HScrollBarScroll;
            // 
            // panelSumFrame
            // 
            panelSumFrame.BackColor = Color.LightGray;
            panelSumFrame.Controls.Add(panelSum);
            panelSumFrame.Dock = DockStyle.Bottom;
            panelSumFrame.Location = new System.Drawing.Point(0, 488);
            panelSumFrame.Margin = new Padding(4, 4, 4, 4);
            panelSumFrame.Name = "panelSumFrame";
            panelSumFrame.Size = new System.Drawing.Size(1760, 71);
            panelSumFrame.TabIndex = 11;
            // 
            // panelSum
            // 
            panelSum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelSum.BackColor = SystemColors.Control;
            panelSum.ForeColor = SystemColors.ControlText;
            panelSum.Location = new System.Drawing.Point(1, 1);
            panelSum.Margin = new Padding(5, 5, 5, 5);
            panelSum.Name = "panelSum";
            panelSum.Size = new System.Drawing.Size(1758, 69);
            panelSum.TabIndex = 0;
            // 
            // timer
            // 
            timer.Enabled = true;
            timer.Interval = 1;
            timer.Tick += TimerTick;
            // 
            // openFileDialog
            // 
            openFileDialog.DefaultExt = "*.zbd";
            openFileDialog.Filter = "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|Wszystkie pliki (*.*)|*.*";
            openFileDialog.Title = "Import bazy danych";
            // 
            // FormReports
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1760, 559);
            Controls.Add(tabControl);
            Controls.Add(panelSumFrame);
            Controls.Add(menuStrip);
            Controls.Add(toolStripSmall);
            Margin = new Padding(4, 4, 4, 4);
            Name = "FormReports";
            Text = "FormReports";
            Activated += FormReportsActivated;
            Load += FormReportsLoad;
            Resize += FormReportsResize;
            toolStripSmall.ResumeLayout(false);
            toolStripSmall.PerformLayout();
            menuStrip.ResumeLayout(false);
            menuStrip.PerformLayout();
            tabControl.ResumeLayout(false);
            tabPageTable.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dataGridView).EndInit();
            tabPageChart.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox).EndInit();
            panelSumFrame.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
