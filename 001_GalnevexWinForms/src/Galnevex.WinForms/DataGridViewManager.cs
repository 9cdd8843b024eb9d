/*
 * Binds a Grid's DataTable to a read-only WinForms DataGridView through a BindingSource and keeps
 * the two in step. Columns are built from the grid's GridColumns, and each column's Tag holds its
 * GridColumn for the formatting, visibility and settings code. The grid calls back OnOpen after
 * every load; OnOpen rebinds the data and reapplies the quick filter. Filtering then restores the
 * selected entry by its identity value and publishes the selected and visible rows back to the
 * grid. The refreshing and adjusting flags mark programmatic selection and width changes, so event
 * handlers can ignore them.
 */
using Galnevex.Library.Data;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Tabela (Grid, Browser) w DataGridView: kolumny z GridColumns, sortowanie, zaznaczenie, szybkie filtrowanie i akcje widoku.
    /// </summary>
    public class DataGridViewManager : ViewManager
    {
        private Grid grid;
        private DataGridView dataGridView;
        private BindingSource bindingSource;
        /// <summary>
        /// Optional handler that AfterChange calls when the saved entry is hidden after reopening,
        /// before it tries to select that entry again.
        /// </summary>
        private InvisibleAfterChange invisibleAfterChange;
        /// <summary>
        /// Last quick-filter text, kept so that OnOpen can reapply it to freshly loaded data.
        /// </summary>
        private string filterText;
        private bool cursorVisibleAlways;
        /// <summary>
        /// True while selection changes come from code, so SelectionChanged does not publish
        /// transient states; callers call RefreshSelection themselves afterwards.
        /// </summary>
        private bool refreshing;
        /// <summary>
        /// True while column widths are set by code, so ColumnWidthChanged does not treat the
        /// change as a user resize.
        /// </summary>
        private bool adjusting;
        /// <summary>
        /// Whether the columns are refitted to the grid width on resize; cleared by a manual column
        /// resize and set again by AutoAdjustClick.
        /// </summary>
        private bool proportional;

        public DataGridViewManager(Grid grid, DataGridView dataGridView, bool autoOpen) : base(autoOpen)
        {
            // OnOpen is hooked up before any Open call, so even the first load binds the data and
            // applies the filter.
            this.View = this.grid = grid;
            this.grid.OnOpen = OnOpen;
            this.dataGridView = dataGridView;
            this.bindingSource = new BindingSource() { Filter = "" };
            this.filterText = "";
            // Settings are loaded before the columns are created, because CreateColumns reads
            // widths, captions and visibility from GridColumns.
            this.grid.LoadSettings();
            // Proportional fitting starts on only when no saved column settings were loaded, so
            // saved user widths are not stretched.
            this.proportional = !this.grid.GridColumns.IsLoadSettings;
            CreateDataGridView();
            if (autoOpen)
                this.grid.Open();
        }

        private void CreateDataGridView()
        {
            this.dataGridView.AutoGenerateColumns = false;
            this.dataGridView.ReadOnly = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.MultiSelect = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.BackgroundColor = SystemColors.Window;
            this.dataGridView.Font = Schemas.GetFont(9);
            // Row height follows the font height, plus a scaled padding.
            this.dataGridView.RowTemplate.Height = this.dataGridView.Font.Height + Schemas.Scale(6);
            // A positive HeaderHeight means a fixed, user-resizable header whose height
            // SaveSettings writes back; otherwise the header sizes itself.
            if (this.grid.HeaderHeight > 0)
            {
                this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
                this.dataGridView.ColumnHeadersHeight = Schemas.Scale(this.grid.HeaderHeight);
            }
            else
                this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.DoubleBuffered(true);
            this.dataGridView.ContextMenuStrip = ContextMenuStrip;

            CreateColumns();

            this.dataGridView.SelectionChanged += new EventHandler(SelectionChanged);
            this.dataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(CellFormatting);
            this.dataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(CellPainting);
            this.dataGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(ColumnHeaderMouseClick);
            this.dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(ColumnWidthChanged);
            this.dataGridView.DataError += delegate(object sender, DataGridViewDataErrorEventArgs e) { e.ThrowException = false; };
            this.dataGridView.DoubleClick += new EventHandler(UpdateClick);
            this.dataGridView.MouseDown += delegate(object sender, MouseEventArgs e) { this.dataGridView.Focus(); }; // Mono nie oddaje fokusu osadzonemu oknu po zamknięciu okna modalnego
            this.dataGridView.Resize += delegate(object sender, EventArgs e) { AutoAdjustIfProportional(); };
            this.dataGridView.Enter += delegate(object sender, EventArgs e) { SetSelectionColors(); };
            this.dataGridView.Leave += delegate(object sender, EventArgs e) { SetSelectionColors(); };
            SetSelectionColors();
        }

        private void CreateColumns()
        {
            // Adding columns raises ColumnWidthChanged, and this flag stops those events from
            // switching proportional mode off.
            this.adjusting = true;
            this.dataGridView.Columns.Clear();
            foreach (GridColumn gridColumn in this.grid.GridColumns)
            {
                DataGridViewColumn column;
                if (gridColumn.GridColumnType == GridColumnType.Boolean)
                    column = new DataGridViewCheckBoxColumn();
                else
                    column = new DataGridViewTextBoxColumn();
                column.Name = gridColumn.AliasName;
                column.DataPropertyName = gridColumn.AliasName;
                column.HeaderText = gridColumn.Caption;
                // The stored width is scaled for the display but never falls below the column's
                // MinimumWidth.
                column.Width = Math.Max(column.MinimumWidth, Schemas.Scale(gridColumn.Width));
                // Programmatic mode means a header click does not sort locally;
                // ColumnHeaderMouseClick changes the grid's sort and reloads the data instead.
                column.SortMode = this.grid.SortLocked ? DataGridViewColumnSortMode.NotSortable : DataGridViewColumnSortMode.Programmatic;
                column.DefaultCellStyle.Format = GetFormat(gridColumn.GridColumnType);
                if (gridColumn.IsNumeric || gridColumn.GridColumnType == GridColumnType.Decimal || gridColumn.GridColumnType == GridColumnType.Rate)
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                // The Tag links the column back to its GridColumn; CellFormatting,
                // SetColumnsVisible and SaveSettings all cast it back.
                column.Tag = gridColumn;
                this.dataGridView.Columns.Add(column);
            }
            SetColumnsVisible();
            this.adjusting = false;
        }

        /// <summary>
        /// Maps a column type to a .NET numeric format string; types with no mapping get an empty
        /// string, which keeps the default formatting.
        /// </summary>
        private static string GetFormat(GridColumnType gridColumnType)
        {
            switch (gridColumnType)
            {
                case GridColumnType.Decimal:
                case GridColumnType.Rate:
                    return "N4";
                default:
                    // The offset from Float0 is the number of decimal places. For example, a type
                    // three steps after Float0 gives "N3".
                    if (gridColumnType >= GridColumnType.Float0 && gridColumnType <= GridColumnType.Float9)
                        return "N" + (gridColumnType - GridColumnType.Float0).ToString();
                    return "";
            }
        }

        /// <summary>
        /// Widoczność i znaczniki sortowania kolumn (HideUnusedColumns zmienia widoczność przy każdym otwarciu)
        /// </summary>
        private void SetColumnsVisible()
        {
            foreach (DataGridViewColumn column in this.dataGridView.Columns)
            {
                GridColumn gridColumn = column.Tag as GridColumn;
                // A column is shown only when the GridColumn is marked visible and its type is not
                // Hidden.
                column.Visible = gridColumn.Visible && gridColumn.GridColumnType != GridColumnType.Hidden;
                if (column.Name != this.grid.SortColumn)
                    column.HeaderCell.SortGlyphDirection = SortOrder.None;
                else
                    column.HeaderCell.SortGlyphDirection = this.grid.SortDescending ? SortOrder.Descending : SortOrder.Ascending;
            }
        }

        private void OnOpen()
        {
            // Rebinding fires selection events, which are suppressed here; Filter then restores
            // and publishes the selection.
            this.refreshing = true;
            // Ponowne podłączenie źródła (Mono gubi powiązanie kolumn po samej zmianie BindingSource.DataSource)
            this.dataGridView.DataSource = null;
            this.bindingSource.DataSource = this.grid.DataTable;
            this.dataGridView.DataSource = this.bindingSource;
            SetColumnsVisible();
            this.refreshing = false;
            Filter(this.filterText);
        }

        private void OpenGrid()
        {
            if (this.grid is Browser)
                (this.grid as Browser).OpenGrid();
            else
                this.grid.Open();
        }

        /// <summary>
        /// Szybkie filtrowanie: wiersze, w których któraś z widocznych kolumn zawiera podany tekst
        /// </summary>
        public void Filter(string text)
        {
            this.filterText = text;
            string filter = "";
            // An empty text, or a grid with no table yet, leaves the filter string empty, which
            // shows all rows.
            if (text.Length > 0 && this.grid.DataTable != null)
            {
                string pattern = "";
                // Escapes the text for a DataColumn LIKE literal. Wildcards and brackets go inside
                // brackets and quotes are doubled, so "a*b'" becomes "a[*]b''".
                foreach (char c in text)
                    pattern += (c == '*' || c == '%' || c == '[' || c == ']') ? "[" + c + "]" : (c == '\'' ? "''" : c.ToString());

                // One condition is added for each visible column that exists in the table, joined
                // through DataFunctions.Or. Each value is converted to a string so that numbers
                // and dates can match too.
                foreach (DataGridViewColumn column in this.dataGridView.Columns)
                    if (column.Visible && this.grid.DataTable.Columns.Contains(column.DataPropertyName))
                        filter = DataFunctions.Or(filter, "CONVERT([" + column.DataPropertyName + "], 'System.String') LIKE '%" + pattern + "%'");
            }

            // The current id is read before the filter changes. Afterwards SelectId puts the
            // cursor back on that entry if it still passes the filter.
            this.refreshing = true;
            long id = this.grid.Id;
            this.bindingSource.Filter = filter;
            this.refreshing = false;
            SelectId(id);
            RefreshSelection();

            // Collects the rows in the BindingSource's current order, so VisibleRows matches what
            // the grid shows.
            Collection<DataRow> visibleRows = new Collection<DataRow>();
            foreach (DataRowView dataRowView in this.bindingSource)
                visibleRows.Add(dataRowView.Row);
            this.grid.VisibleRows = visibleRows;
        }

        private long GetId(DataRow dataRow)
        {
            // Uses the identity column named by DataFunctions.Identity for the grid's table; a
            // table without that column yields 0 for every row.
            string identity = DataFunctions.Identity(this.grid.TableName);
            return dataRow.Table.Columns.Contains(identity) ? Utils.ToLong(dataRow[identity]) : 0;
        }

        private DataRow GetRow(int rowIndex)
        {
            // Grid row indices and BindingSource indices match, because the DataGridView is bound
            // to this BindingSource.
            return (this.bindingSource[rowIndex] as DataRowView).Row;
        }

        /// <summary>
        /// Zaznacza wiersz o podanym identyfikatorze
        /// </summary>
        /// <returns>Prawda, gdy wiersz jest widoczny w tabeli</returns>
        private bool SelectId(long id)
        {
            // Linear scan over the filtered and sorted rows. It stops at the first row whose
            // identity equals id.
            for (int index = 0; index < this.bindingSource.Count; index++)
            {
                if (GetId(GetRow(index)) == id)
                {
                    // CurrentCell must be a visible cell, so the first visible column is used;
                    // with no visible column, only the row's Selected flag is set.
                    DataGridViewColumn column = this.dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
                    this.refreshing = true;
                    this.dataGridView.ClearSelection();
                    if (column != null)
                        this.dataGridView.CurrentCell = this.dataGridView.Rows[index].Cells[column.Index];
                    this.dataGridView.Rows[index].Selected = true;
                    this.refreshing = false;
                    return true;
                }
            }
            return false;
        }

        private void SelectionChanged(object sender, EventArgs e)
        {
            if (!this.refreshing)
                RefreshSelection();
        }

        /// <summary>
        /// Przekazuje zaznaczone wiersze i bieżący wpis do widoku
        /// </summary>
        private void RefreshSelection()
        {
            Collection<DataRow> selectedRows = new Collection<DataRow>();
            // Sorting by row index makes the order of SelectedRows follow the display rather than
            // the order in which rows were clicked.
            foreach (DataGridViewRow row in this.dataGridView.SelectedRows.Cast<DataGridViewRow>().OrderBy(row => row.Index))
                selectedRows.Add(GetRow(row.Index));
            this.grid.SelectedRows = selectedRows;

            // The current row gives the Id when it is selected. Otherwise the first selected row
            // gives it, and with no selection the Id is 0.
            if (this.dataGridView.CurrentRow != null && this.dataGridView.CurrentRow.Selected)
                this.grid.Id = GetId(GetRow(this.dataGridView.CurrentRow.Index));
            else
                this.grid.Id = selectedRows.Count > 0 ? GetId(selectedRows[0]) : 0;

            ButtonsEnabled = selectedRows.Count > 0;
        }

        private void CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Skips the header row (index -1) and any index outside the bound rows, since GetRow
            // indexes the BindingSource directly.
            if (e.RowIndex < 0 || e.RowIndex >= this.bindingSource.Count)
                return;

            DataRow dataRow = GetRow(e.RowIndex);
            string backColor, foreColor;
            // Row colors come from the grid as HTML color strings; an empty string keeps the
            // default style.
            this.grid.SetRowColor(dataRow, out backColor, out foreColor);
            if (backColor != "")
                e.CellStyle.BackColor = ColorTranslator.FromHtml(backColor);
            if (foreColor != "")
                e.CellStyle.ForeColor = ColorTranslator.FromHtml(foreColor);

            GridColumn gridColumn = this.dataGridView.Columns[e.ColumnIndex].Tag as GridColumn;
            if (gridColumn.GridColumnType == GridColumnType.Boolean)
            {
                // Boolean cells always get a real bool, whatever the stored value is, so the check
                // box column can show it.
                e.Value = Utils.ToBool(e.Value);
                e.FormattingApplied = true;
            }
            else if (e.Value != null && e.Value != DBNull.Value && (gridColumn.GridColumnType == GridColumnType.Currency || gridColumn.IsDateOrTime || gridColumn.GridColumnType == GridColumnType.List))
            {
                // Currency, date/time and list values are shown as the grid's text form of the
                // value; null and DBNull keep the default formatting.
                e.Value = this.grid.RowValueAsString(dataRow, gridColumn.AliasName);
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Pole wyboru z wartości 0/1 kolumny (Mono rysuje zaznaczenie tylko dla wartości typu bool)
        /// </summary>
        private void CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(this.dataGridView.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn))
                return;
            // Paints the background and borders without the cell's own content, then draws a
            // 13-pixel check box centered in the cell. For example, a cell at X=100 that is 60
            // wide gets the box at X=123.
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.CellBounds.X + (e.CellBounds.Width - 13) / 2, e.CellBounds.Y + (e.CellBounds.Height - 13) / 2), Utils.ToBool(e.Value) ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
            e.Handled = true;
        }

        private void ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.grid.SortLocked || e.Button != MouseButtons.Left)
                return;

            // Clicking the current sort column flips the direction, and any other column starts
            // ascending. So NAME ascending becomes NAME descending, and a click on DATE then gives
            // DATE ascending.
            string sortColumn = this.dataGridView.Columns[e.ColumnIndex].Name;
            this.grid.SortDescending = this.grid.SortColumn == sortColumn && !this.grid.SortDescending;
            this.grid.SortColumn = sortColumn;
            // Reloading runs OnOpen, which also moves the sort glyph to the new column.
            OpenGrid();
        }

        private void ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!this.adjusting)
                this.proportional = false;
        }

        private void SetSelectionColors()
        {
            // Selection keeps the system highlight while the grid has focus or CursorVisibleAlways
            // is set; otherwise it is drawn in light grey.
            if (this.dataGridView.Focused || this.cursorVisibleAlways)
            {
                this.dataGridView.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
                this.dataGridView.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            }
            else
            {
                this.dataGridView.DefaultCellStyle.SelectionBackColor = Color.FromArgb(230, 230, 230);
                this.dataGridView.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Dopasowuje szerokości widocznych kolumn do szerokości tabeli, zachowując ich proporcje
        /// </summary>
        private void AutoAdjust()
        {
            // Only visible columns are fitted, in display order, so the rightmost displayed column
            // absorbs rounding.
            DataGridViewColumn[] columns = this.dataGridView.Columns.Cast<DataGridViewColumn>().Where(column => column.Visible).OrderBy(column => column.DisplayIndex).ToArray();
            // The usable width is the client width less 2 pixels, and less the scroll bar width
            // when a vertical scroll bar is shown.
            int width = this.dataGridView.ClientSize.Width - 2;
            if (this.dataGridView.Controls.OfType<VScrollBar>().Any(scrollBar => scrollBar.Visible))
                width -= SystemInformation.VerticalScrollBarWidth;
            int sum = columns.Sum(column => column.Width);
            if (columns.Length == 0 || sum == 0 || width <= 0)
                return;

            this.adjusting = true;
            int used = 0;
            // Each column but the last gets width × newWidth / sum in integer arithmetic, and the
            // last takes the rest. Widths 100 and 200 fitted to 600 become 200 and 400.
            for (int index = 0; index < columns.Length; index++)
            {
                if (index < columns.Length - 1)
                    columns[index].Width = Math.Max(columns[index].MinimumWidth, columns[index].Width * width / sum);
                else
                    columns[index].Width = Math.Max(columns[index].MinimumWidth, width - used);
                used += columns[index].Width;
            }
            this.adjusting = false;
        }

        /// <summary>
        /// Dopasowuje kolumny do szerokości tabeli, dopóki użytkownik sam nie zmienił szerokości kolumn
        /// </summary>
        public void AutoAdjustIfProportional()
        {
            if (this.proportional)
                AutoAdjust();
        }

        /// <summary>
        /// Zapisuje szerokości, kolejność kolumn i wysokość nagłówka w ustawieniach tabeli
        /// </summary>
        public void SaveSettings()
        {
            foreach (DataGridViewColumn column in this.dataGridView.Columns)
            {
                GridColumn gridColumn = column.Tag as GridColumn;
                // A stored width is rewritten only when the on-screen width differs from its
                // scaled value.
                if (column.Width != Schemas.Scale(gridColumn.Width))
                    gridColumn.Width = Schemas.InverseScale(column.Width);
                gridColumn.DisplayIndex = column.DisplayIndex;
            }
            // Header height is stored only in fixed-height mode, matching the branch in
            // CreateDataGridView.
            if (this.grid.HeaderHeight > 0)
                this.grid.HeaderHeight = Schemas.InverseScale(this.dataGridView.ColumnHeadersHeight);
            this.grid.SaveSettings();
        }

        public override void InsertClick(object sender, EventArgs e)
        {
            // The grid's own insert flag is checked first, then the user's permission.
            if (!this.grid.IsInsert)
                return;

            if (!UserContext.IsInsertPermission)
            {
                FormMessageBox.Warning("Zalogowany użytkownik nie posiada uprawnień do dodawania danych.");
                return;
            }

            FormEditor form = FormController.CreateWindow(this.grid.Editor) as FormEditor;
            if (form == null)
                return;
            form.Editor.OwnerView = this.grid;

            // A new entry is linked to the current filter id. Detail grids fill the master table's
            // identity field, and attachment grids fill the KEY identity field.
            if (!string.IsNullOrEmpty(this.grid.MasterTableName))
                form.Editor[this.grid.MasterTableName.Identity()].Value = this.grid.FilterId;
            else if (this.grid.Attachments)
                form.Editor["KEY".Identity()].Value = this.grid.FilterId;

            long id = form.Insert();
            // An id of -1 is treated as nothing inserted.
            if (id != -1)
                AfterChange(id);
        }

        public override void UpdateClick(object sender, EventArgs e)
        {
            // Editing needs exactly one selected row.
            if (!this.grid.IsUpdate || this.grid.SelectedRows.Count != 1)
                return;

            // A double-click opens the editor only when the pointer is over a cell, not over a
            // header or empty area.
            if (sender == this.dataGridView && this.dataGridView.HitTest(this.dataGridView.PointToClient(Control.MousePosition).X, this.dataGridView.PointToClient(Control.MousePosition).Y).Type != DataGridViewHitTestType.Cell)
                return;

            if (!UserContext.IsUpdatePermission)
            {
                FormMessageBox.Warning("Zalogowany użytkownik nie posiada uprawnień do modyfikacji danych.");
                return;
            }

            FormEditor form = FormController.CreateWindow(this.grid.Editor) as FormEditor;
            if (form == null)
                return;
            form.Editor.OwnerView = this.grid;

            long id = this.grid.Id;
            if (form.Update(id))
                AfterChange(id);
        }

        /// <summary>
        /// Po zapisie wpisu: ponowne otwarcie tabeli z zaznaczonym wpisem; gdy filtry go ukrywają, zdarzenie InvisibleAfterChange
        /// </summary>
        private void AfterChange(long id)
        {
            // The grid's SaveData runs and Id is set before Open, so the reload can keep the
            // edited entry current.
            this.grid.SaveData();
            this.grid.Id = id;
            this.grid.Open();

            // If the entry is hidden after reloading, the InvisibleAfterChange handler runs, and
            // selection is tried once more.
            if (!SelectId(id) && this.invisibleAfterChange != null)
            {
                this.invisibleAfterChange(id);
                SelectId(id);
            }
            // SelectId suppresses selection events, so the selection is published here explicitly.
            RefreshSelection();

            if (ViewManagerDataChange != null)
                ViewManagerDataChange(this);
        }

        public override void DeleteClick(object sender, EventArgs e)
        {
            // Deletion runs only while the grid itself has focus and at least one row is selected.
            if (!this.grid.IsDelete || this.grid.SelectedRows.Count == 0 || !this.dataGridView.Focused)
                return;

            if (!UserContext.IsDeletePermission)
            {
                FormMessageBox.Warning("Zalogowany użytkownik nie posiada uprawnień do usuwania danych.");
                return;
            }

            // The confirmation text shows the number of entries when more than one is selected.
            if (Controller.QuestionYesNo(this.grid.SelectedRows.Count == 1 ? "Czy na pewno usunąć zaznaczony wpis?" : "Czy na pewno usunąć zaznaczone wpisy (" + this.grid.SelectedRows.Count.ToString() + ")?"))
            {
                this.grid.SaveData();
                base.DeleteClick(sender, e);

                if (ViewManagerDataChange != null)
                    ViewManagerDataChange(this);
            }
        }

        public override void SelectAllClick(object sender, EventArgs e)
        {
            this.dataGridView.SelectAll();
        }

        public override void AutoAdjustClick(object sender, EventArgs e)
        {
            AutoAdjust();
            // After a manual fit, proportional mode is switched back on, so later resizes refit
            // the columns.
            this.proportional = true;
        }

        public override void PreferencesClick(object sender, EventArgs e)
        {
            if (!this.grid.IsSettings)
                return;

            // Current widths and order are saved first, so the preferences editor starts from what
            // is on screen.
            SaveSettings();
            FormEditor formEditor = new FormEditor()
            {
                Editor = new EditorGridPreferences(EditorGridPreferencesMode.Grid, this.grid.GridColumns)
            };
            formEditor.Update(this.grid.GridColumns.IdView);

            // Kolumny, ich kolejność i sortowanie zmienione w oknie są już zapisane w bazie danych.
            GridColumns.RefreshSettings();
            this.grid.LoadSettings();
            CreateColumns();
            OpenGrid();
            AutoAdjustIfProportional();
        }

        public Grid Grid
        {
            get { return this.grid; }
        }

        public GridSums GridSums
        {
            get { return this.grid.GridSums; }
        }

        public DataGridView DataGridView
        {
            get { return this.dataGridView; }
        }

        public BindingSource BindingSource
        {
            get { return this.bindingSource; }
        }

        /// <summary>
        /// Zaznaczenie wyróżnione także wtedy, gdy tabela nie ma fokusu (np. podczas wpisywania szybkiego filtru)
        /// </summary>
        public bool CursorVisibleAlways
        {
            get { return this.cursorVisibleAlways; }
            set
            {
                // Colors are recomputed at once, so the change shows without waiting for a focus
                // change.
                this.cursorVisibleAlways = value;
                SetSelectionColors();
            }
        }

        /// <summary>
        /// Wywoływane, gdy zapisany wpis nie jest widoczny w tabeli z powodu filtrowania
        /// </summary>
        public InvisibleAfterChange InvisibleAfterChange
        {
            get { return this.invisibleAfterChange; }
            set { this.invisibleAfterChange = value; }
        }
    }
}
