/*
 * List of the stored column rows of one grid view, where the user toggles visibility and reorders
 * columns. The constructor limits it to the aliases of the given GridColumns whose caption does
 * not start with "[". Each action writes _VIEW_COLUMN straight to the database. It then calls
 * GridColumns.RefreshSettings so the shared cache sees the change, and reopens the list.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data {

  public class GridGridPreferences : Grid {

    EditorGridPreferencesMode editorGridPreferencesMode;
    string where;

    public GridGridPreferences(EditorGridPreferencesMode editorGridPreferencesMode, GridColumns gridColumns) : base() {
      this.editorGridPreferencesMode = editorGridPreferencesMode;
      TableName = "_VIEW_COLUMN";
      // Sorting is fixed to DISPLAY_INDEX, so the order on screen is the order the move actions
      // change.
      SortColumn = "DISPLAY_INDEX";
      Title = "Szczegóły";
      SortLocked = true;
      IsInsert = false;
      IsDelete = false;
      IsSettings = false;
      IsPaste = false;
      IsSelectAll = false;
      where = "";
      foreach (GridColumn gridColumn in gridColumns) {
        // Columns whose caption starts with "[" are left out. The rest are joined with OR and
        // wrapped in one pair of parentheses, so aliases A and B give (clause for A OR clause for
        // B) and later AND conditions apply to the whole set.
        if (gridColumn.Caption.IndexOf("[") != 0) {
          if (where.Length > 0)
            where += " OR ";
          where += DataFunctions.WhereEquals("COLUMN_NAME", gridColumn.AliasName);
        }
      }
      where = "(" + where + ")";
      SetWhere(GridWhere.Default, where);
    }

    protected override void Create() {
      
      AddColumn("Nazwa kolumny", "CAPTION", GridColumnType.LongText, true);
      AddColumn("Widoczność", "VISIBLE", GridColumnType.Boolean, true);
      AddColumn("DISPLAY_INDEX");
      AddOption(new EventHandler(MoveTop), "", "arrowtop.png", "Przesuń na samą górę", "Control, Home");
      AddOption(new EventHandler(MoveUp), "", "arrowup.png", "Przesuń o jedno w górę", "Control, Up");
      AddOption(new EventHandler(MoveDown), "", "arrowdown.png", "Przesuń o jedno w dół", "Control, Down");
      AddOption(new EventHandler(MoveBottom), "", "arrowbottom.png", "Przesuń na sam dół", "Control, End");

      AddOption(new EventHandler(VisibilityChange), "Widoczność", "visible.png", "Widoczność", "Control, H");

    }

    private void VisibilityChange(object sender, EventArgs e) {
      Row.BeginEdit();
      // Flips the stored flag of the current row and posts it at once.
      Row["VISIBLE"] = !Convert.ToBoolean(Row["VISIBLE"]);
      DataBase.Post(Row);
      Galnevex.Library.Data.GridColumns.RefreshSettings();
      Open();
    }

    /// <summary>
    /// Swaps DISPLAY_INDEX of the current row with its nearest neighbour in the filtered list: the
    /// largest smaller index when direction is negative, otherwise the smallest larger one. With
    /// indexes 1, 3 and 5, moving the row at 3 up gives it 1 and gives the other row 3.
    /// </summary>
    private void Move(int direction) {
      int index = Utils.ToInt(Row["DISPLAY_INDEX"]), value;
      DataRow newDataRow;
      if (direction < 0)
        newDataRow = DataBase.TopSelect("ID__VIEW_COLUMN, DISPLAY_INDEX", "_VIEW_COLUMN", DataFunctions.And(Where, "DISPLAY_INDEX < " + index.ToString()), "DISPLAY_INDEX DESC", "");
      else
        newDataRow = DataBase.TopSelect("ID__VIEW_COLUMN, DISPLAY_INDEX", "_VIEW_COLUMN", DataFunctions.And(Where, "DISPLAY_INDEX > " + index.ToString()), "DISPLAY_INDEX", "");
      // At the first or last position there is no neighbour, and nothing changes.
      if (newDataRow != null) {
        value = Utils.ToInt(newDataRow["DISPLAY_INDEX"]);
        DataBase.Command("UPDATE _VIEW_COLUMN SET DISPLAY_INDEX = " + value.ToString() + " WHERE ID__VIEW_COLUMN = " + Id.ToString());
        DataBase.Command("UPDATE _VIEW_COLUMN SET DISPLAY_INDEX = " + index.ToString() + " WHERE ID__VIEW_COLUMN = " + newDataRow["ID__VIEW_COLUMN"].ToString());
        Galnevex.Library.Data.GridColumns.RefreshSettings();
        Open();
      }
    }

    public void MoveUp(object sender, EventArgs e) {
      Move(-1);
    }

    public void MoveDown(object sender, EventArgs e) {
      Move(1);
    }

    /// <summary>
    /// Renumbers every filtered row from 0 in DISPLAY_INDEX order. This closes the gaps and removes
    /// the negative values left by MoveTop and MoveBottom.
    /// </summary>
    private void SetIndexes() {
      int index = 0;
      foreach (DataRow dataRow in DataBase.Select("*", "_VIEW_COLUMN", Where, "DISPLAY_INDEX", "").Rows) {
        dataRow.BeginEdit();
        dataRow["DISPLAY_INDEX"] = index++;
        DataBase.Post(dataRow);
      }
      Galnevex.Library.Data.GridColumns.RefreshSettings();
      Open();
    }

    public void MoveTop(object sender, EventArgs e) {
      // One below the current minimum puts the row first before renumbering. For rows at 0, 1 and
      // 2, moving the row at 2 gives it -1, and SetIndexes then makes it 0 and the others 1 and 2.
      int value = Utils.ToInt(DataFunctions.Min("DISPLAY_INDEX", "_VIEW_COLUMN", Where)) - 1;
      DataBase.Command("UPDATE _VIEW_COLUMN SET DISPLAY_INDEX = " + value.ToString() + " WHERE ID__VIEW_COLUMN = " + Id.ToString());
      SetIndexes();
    }

    public void MoveBottom(object sender, EventArgs e) {
      int value = Utils.ToInt(DataFunctions.Max("DISPLAY_INDEX", "_VIEW_COLUMN", Where)) + 1;
      DataBase.Command("UPDATE _VIEW_COLUMN SET DISPLAY_INDEX = " + value.ToString() + " WHERE ID__VIEW_COLUMN = " + Id.ToString());
      SetIndexes();
    }
    
  }

}
