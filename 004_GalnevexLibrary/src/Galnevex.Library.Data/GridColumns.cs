/*
 * Holds the ordered column definitions of one grid and stores each user's layout of them in the
 * _VIEW and _VIEW_COLUMN tables: widths, display order, visibility, sort column and direction, and
 * header height. Both tables are cached in static DataTables shared by every instance, and
 * RefreshSettings reloads them after other code writes those tables directly. The view row is
 * found by the Name property, used as PATH; column rows are found by alias name plus view id.
 * LoadSettings must run before SaveSettings, because it creates the view row that SaveSettings
 * looks up. SortColumns can then reorder the list by the loaded display indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Galnevex.Library.Data {
  public class GridColumns: Base {
    
    /// <summary>
    /// Kept in insertion order until SortColumns reorders it by DisplayIndex; enumeration and the
    /// alias indexer both walk it in its current order.
    /// </summary>
    ArrayList gridColumns;
    string sortColumn;
    bool sortDescending;
    private bool isLoadSettings;
    private double headerHeight;
    
    /// <summary>
    /// Static, so all grids read and change the same cached rows; rows added or edited here stay
    /// pending until a SaveSettings call posts them.
    /// </summary>
    private static DataTable dataTableView;
    private static DataTable dataTableColumn;

    public static void RefreshSettings() {
      dataTableView = DataBase.Select("*", "_VIEW", "", "", "");
      dataTableColumn = DataBase.Select("*", "_VIEW_COLUMN", "", "", "");
    }

    public GridColumns() {
      gridColumns = new ArrayList();
      isLoadSettings = false;
      sortColumn = "";
    }

    public void Add(GridColumn gridColumn) {
      // Each column starts with its position as display index, so three added columns get 0, 1 and
      // 2 until stored settings overwrite them.
      gridColumn.DisplayIndex = gridColumns.Count;
      gridColumns.Add(gridColumn);
    }

    /// <summary>
    /// Hides every column, then shows those named in the comma-separated alias list. Names are
    /// trimmed and unknown ones ignored, so "ID, NAME" shows exactly the ID and NAME columns when
    /// both exist.
    /// </summary>
    public void SetDefaultVisible(string columns) {
      foreach (GridColumn gridColumn in this)
        gridColumn.Visible = false;
      foreach (string s in columns.Split(',')) {
        GridColumn gridColumn = this[s.Trim()];
        if (gridColumn != null)
          gridColumn.Visible = true;
      }
    }

    /// <summary>
    /// Insertion sort by DisplayIndex. The strict comparison keeps columns with equal indexes in
    /// their current relative order, so indexes 2, 0, 2 end as 0, 2, 2 with the two 2s not swapped.
    /// </summary>
    public void SortColumns() {
      for (int i = 1; i < gridColumns.Count; i++) {
        GridColumn x = gridColumns[i] as GridColumn;
        int j = i - 1;
        while (j >= 0 && (gridColumns[j] as GridColumn).DisplayIndex > x.DisplayIndex) {
          gridColumns[j + 1] = gridColumns[j];
          j = j - 1;
        }
        gridColumns[j + 1] = x;
      }
    }

    /// <summary>
    /// Builds an empty table with one column per grid column, named by ColumnName. Integer,
    /// Currency, Float and Boolean map to Int32, Decimal, Single and Boolean; every other type
    /// becomes string.
    /// </summary>
    public DataTable CreateDataTable(string tableName) {
      DataTable dataTable = new DataTable(tableName);
      foreach (GridColumn gridColumn in this) {
        Type type = typeof(string);
        switch (gridColumn.GridColumnType) {
          case GridColumnType.Integer:
            type = typeof(System.Int32);
            break;
          case GridColumnType.Currency:
            type = typeof(System.Decimal);
            break;
          case GridColumnType.Float:
            type = typeof(System.Single);
            break;
          case GridColumnType.Boolean:
            type = typeof(System.Boolean);
            break;
        }
        dataTable.Columns.Add(gridColumn.ColumnName, type);
      }
      return dataTable;
    }

    public IEnumerator GetEnumerator() {
      return gridColumns.GetEnumerator();
    }

    /// <summary>
    /// Linear search returning the first column whose alias matches exactly, or null when none
    /// does.
    /// </summary>
    public GridColumn this[string aliasName] {
      get {
        foreach (GridColumn gridColumn in this)
          if (gridColumn.AliasName == aliasName)
            return gridColumn;
        return null;
      }
    }

    public void LoadSettings() {
      // Loads the shared cache on first use only; later calls reuse it until RefreshSettings runs
      // again.
      if (dataTableView == null)
        RefreshSettings();
      DataRow dataRowView;
      DataRow[] dataRows = dataTableView.Select("PATH = " + DataFunctions.Apostrophes(Name));
      // A grid seen for the first time gets a new view row in the cache only, with sort id 0,
      // height 0 and the current SortDescending. It reaches the database when SaveSettings posts
      // it.
      if (dataRows.Length == 0) {
        dataRowView = dataTableView.NewRow();
        dataRowView["ID__VIEW"] = DataBase.GetId();
        dataRowView["PATH"] = Name;
        dataRowView["ID__VIEW_COLUMN_SORT"] = 0;
        dataRowView["SORT_DESCENDING"] = SortDescending;
        dataRowView["HEIGHT"] = 0;
        dataTableView.Rows.Add(dataRowView);
      } else
        dataRowView = dataRows[0];
      SortDescending = Utils.ToBool(dataRowView["SORT_DESCENDING"]);
      HeaderHeight = Utils.ToDouble(dataRowView["HEIGHT"]);
      foreach (GridColumn gridColumn in gridColumns) {
        DataRow dataRowColumn;
        // Rows are ordered by ID__VIEW_COLUMN, so when one alias has several rows the lowest id
        // wins.
        DataRow[] rowsColumn = dataTableColumn.Select("COLUMN_NAME = " + DataFunctions.Apostrophes(gridColumn.AliasName) + " AND ID__VIEW = " + dataRowView["ID__VIEW"].ToString(), "ID__VIEW_COLUMN");
        if (rowsColumn.Length > 0) {
          // Set once any column has a stored row and never cleared afterwards, so callers can tell
          // a stored layout from defaults.
          isLoadSettings = true;
          dataRowColumn = rowsColumn[0];
          gridColumn.Width = Utils.ToDouble(dataRowColumn["WIDTH"]);
          gridColumn.DisplayIndex = Utils.ToInt(dataRowColumn["DISPLAY_INDEX"]);
          gridColumn.Visible = Utils.ToBool(dataRowColumn["VISIBLE"]);
          // The view row stores the sort column by its row id; a stored 0 matches no column and
          // leaves SortColumn unchanged.
          if (Utils.ToLong(dataRowView["ID__VIEW_COLUMN_SORT"]) == Utils.ToLong(dataRowColumn["ID__VIEW_COLUMN"]))
            SortColumn = gridColumn.AliasName;
          // A caption changed in code is written back at once, so lookups that show CAPTION, such
          // as the sort column field, show the current text.
          if (gridColumn.Caption != dataRowColumn["CAPTION"].ToString()) {
            dataRowColumn.BeginEdit();
            dataRowColumn["CAPTION"] = gridColumn.Caption;
            DataBase.Post(dataRowColumn);
          }
        }
      }
    }

    /// <summary>
    /// Writes the current layout into the cached rows, then posts every added or modified row of
    /// both shared tables, including pending rows from other grids.
    /// </summary>
    public void SaveSettings() {
      bool transaction = false;
      long sortId = 0;

      DataRow[] rowsView = dataTableView.Select("PATH = " + DataFunctions.Apostrophes(Name));
      // Without a view row, that is when LoadSettings has not run for this Name, nothing is saved.
      if (rowsView.Length == 0)
        return;
      DataRow dataRowView = rowsView[0];
      
      foreach (GridColumn gridColumn in gridColumns) {
        
        DataRow dataRowColumn;
        DataRow[] rowsColumn = dataTableColumn.Select("COLUMN_NAME = " + DataFunctions.Apostrophes(gridColumn.AliasName) + " AND ID__VIEW = " + dataRowView["ID__VIEW"].ToString());
        
        if (rowsColumn.Length > 0) {
          dataRowColumn = rowsColumn[0];
          // Only a changed width, display index or visibility causes an update; a caption
          // difference alone does not.
          if (Utils.ToDouble(dataRowColumn["WIDTH"]) != gridColumn.Width || Utils.ToInt(dataRowColumn["DISPLAY_INDEX"]) != gridColumn.DisplayIndex || Utils.ToBool(dataRowColumn["VISIBLE"]) != gridColumn.Visible) {
            // The transaction is opened on the first column update or insert, so a save with no
            // column changes opens none.
            if (!transaction) {
              DataBase.BeginTransaction();
              transaction = true;
            }
            dataRowColumn.BeginEdit();
            dataRowColumn["WIDTH"] = gridColumn.Width;
            dataRowColumn["DISPLAY_INDEX"] = gridColumn.DisplayIndex;
            dataRowColumn["VISIBLE"] = gridColumn.Visible;
            dataRowColumn["CAPTION"] = gridColumn.Caption;
            dataRowColumn.EndEdit();
          }
        } else {
          if (!transaction) {
            DataBase.BeginTransaction();
            transaction = true;
          }
          dataRowColumn = dataTableColumn.NewRow();
          dataRowColumn["ID__VIEW_COLUMN"] = DataBase.GetId();
          dataRowColumn["ID__VIEW"] = Utils.ToLong(dataRowView["ID__VIEW"]);
          dataRowColumn["COLUMN_NAME"] = gridColumn.AliasName;
          dataRowColumn["CAPTION"] = gridColumn.Caption;
          dataRowColumn["WIDTH"] = gridColumn.Width;
          dataRowColumn["DISPLAY_INDEX"] = gridColumn.DisplayIndex;
          dataRowColumn["VISIBLE"] = gridColumn.Visible;
          dataTableColumn.Rows.Add(dataRowColumn);
        }
        // sortId stays 0 when SortColumn names no column, which clears the stored sort column.
        if (SortColumn == gridColumn.AliasName)
          sortId = Utils.ToLong(dataRowColumn["ID__VIEW_COLUMN"]);
      }

      // Compared first so an unchanged view row stays unmodified and is not posted.
      if (Utils.ToLong(dataRowView["ID__VIEW_COLUMN_SORT"]) != sortId ||
          Utils.ToBool(dataRowView["SORT_DESCENDING"]) != SortDescending ||
          Utils.ToDouble(dataRowView["HEIGHT"]) != HeaderHeight) {
        dataRowView.BeginEdit();
        dataRowView["ID__VIEW_COLUMN_SORT"] = sortId;
        dataRowView["SORT_DESCENDING"] = SortDescending;
        dataRowView["HEIGHT"] = HeaderHeight;
        dataRowView.EndEdit();
      }

      foreach (DataRow dataRow in dataTableView.Rows) {
        if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Modified)
          DataBase.Post(dataRow);
        // Marks every row unchanged, so rows posted here are not posted again by a later save.
        dataRow.AcceptChanges();
      }

      foreach (DataRow dataRow in dataTableColumn.Rows) {
        if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Modified)
          DataBase.Post(dataRow);
        dataRow.AcceptChanges();
      }

      if (transaction)
        DataBase.Commit();

    }

    public double HeaderHeight {
      get { return headerHeight; }
      set { headerHeight = value; }
    }

    /// <summary>
    /// Queries the database, not the cache, so it sees only a view row that has already been
    /// posted.
    /// </summary>
    public long IdView {
      get { return Utils.ToLong(DataBase.TopSelect("*", "_VIEW", DataFunctions.WhereEquals("PATH", Name), "", "")["ID__VIEW"]); }
    }

    public string SortColumn {
      get { return sortColumn; }
      set { sortColumn = value; }
    }

    public bool SortDescending {
      get { return sortDescending; }
      set { sortDescending = value; }
    }

    public int Count {
      get { return gridColumns.Count; }
    }

    public int VisibleCount {
      get {
        int count = 0;
        foreach (GridColumn gridColumn in gridColumns)
          if (gridColumn.Visible)
            count++;
        return count;
      }
    }

    public bool IsLoadSettings {
      get {return isLoadSettings; }
    }

  }

}
