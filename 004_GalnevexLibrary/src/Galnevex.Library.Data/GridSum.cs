/*
 * One total shown under a grid: the column to sum, a caption, a unit and an optional extra where
 * clause. GridSums fills Value and SelectedValue. ToString formats Value with
 * Utils.ToCurrencyString followed by a space and the unit, so an empty unit leaves a trailing
 * space.
 */
namespace Galnevex.Library.Data {
  public class GridSum {

    string caption;
    string columnName;
    string unit;
    string where;
    decimal value;

    public GridSum(string caption, string columnName, string unit = "", string where = "") {
      this.caption = caption;
      this.columnName = columnName;
      this.unit = unit;
      this.where = where;
      this.value = 0;
    }

    public string Caption {
      get { return caption; }
    }

    public string ColumnName {
      get { return columnName; }
    }

    public string Unit {
      get { return unit; }
      set { unit = value; }
    }

    public string Where {
      get { return where; }
      set { where = value; }
    }

    public decimal Value {
      get { return value; }
      set { this.value = value; }
    }

    public decimal FilteredValue { get; set; }

    public decimal SelectedValue { get; set; }

    public override string ToString() {
      return Utils.ToCurrencyString(value) + " " + unit;
    }

  }

}
