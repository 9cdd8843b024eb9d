/*
 * Collection of GridSum totals for one table and a shared where clause. Calculate asks the
 * database for each total, and CalculateSelected sums the same columns over rows picked in the
 * grid. FilteredReset only zeroes the filtered totals, which nothing in this class computes.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library.Data {
  public class GridSums {

    Collection<GridSum> gridSums;
    string tableName;
    string where;

    public GridSums() {
      gridSums = new Collection<GridSum>();
    }

    public void Add(GridSum gridSum) {
      gridSums.Add(gridSum);
    }

    public void Clear() {
      gridSums.Clear();
    }

    public IEnumerator GetEnumerator() {
      return gridSums.GetEnumerator();
    }

    public GridSum this[int index] {
      get { return gridSums[index]; }
    }

    public GridSum this[string columnName] {
      get {
        foreach (var column in gridSums)
          if (column.ColumnName == columnName)
            return column;
        return null;
      }
    }

    public void Calculate() {
      foreach (GridSum gridSum in gridSums) {
        // Each total uses the shared clause in brackets, ANDed with the sum's own bracketed clause
        // when that is not empty. A sum's Where must therefore not be null, and TableName must be
        // set first.
        string w = DataFunctions.Bracket(where);
        if (gridSum.Where.Length > 0)
          w = DataFunctions.And(w, DataFunctions.Bracket(gridSum.Where));
        gridSum.Value = Utils.ToDecimal(DataFunctions.Function("TOTAL", gridSum.ColumnName, tableName, w));
      }
    }

    public void FilteredReset() {
      foreach (GridSum gridSum in gridSums)
        gridSum.FilteredValue = 0;
    }

    public void CalculateSelected(Collection<DataRow> dataRows) {
      foreach (GridSum gridSum in gridSums) {
        // Reset first so repeated calls do not add up. Sums with an empty column name stay 0, and
        // every other column must exist in the given rows.
        gridSum.SelectedValue = 0;
        if (gridSum.ColumnName != "")
          foreach (DataRow dataRow in dataRows)
            gridSum.SelectedValue += Utils.ToDecimal(dataRow[gridSum.ColumnName]);
      }
    }

    public bool Filtered { get; set; }

    public int Count {
      get { return gridSums.Count; }
    }

    public string TableName {
      get { return tableName; }
      set { tableName = value; }
    }

    public string Where {
      get { return where; }
      set { where = value; }
    }

  }

}
