/*
 * Builds a year and month tree from the distinct year-month values of a date column, using SQLite
 * strftime. The rows come sorted in descending order, so months of one year arrive together, and a
 * year node is added whenever the four-character prefix changes. Conditional compares the column's
 * year, or its year and month, with the selected element's id.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Drzewo dat: lata i miesiące występujące w kolumnie daty (tekst 'yyyy-MM-dd').
    /// </summary>
    public class TreeDate : Tree
    {
        public TreeDate()
        {
            // Year and month elements are not table rows, so deleting them is turned off.
            IsDelete = false;
        }

        protected override void Build(TreeElement root)
        {
            DataTable = DataBase.Select("DISTINCT strftime('%Y-%m', " + ColumnName + ") AS MIESIAC", TableName, Where, "MIESIAC DESC", GroupBy);
            TreeElement year = null;
            foreach (DataRow dataRow in DataTable.Rows)
            {
                // strftime gives NULL for empty or unparseable dates, and such rows are left out
                // of the tree.
                if (dataRow["MIESIAC"] == DBNull.Value)
                {
                    continue;
                }
                string month = dataRow["MIESIAC"].ToString();
                // For example, 2023-11, 2023-10 and 2022-12 create a node for 2023 and then one
                // for 2022.
                if (year == null || year.Id != month.Substring(0, 4))
                {
                    year = AddElement(month.Substring(0, 4), month.Substring(0, 4), month.Substring(0, 4), root);
                }
                // Characters 5 and 6 hold the month number, for example 11 in 2023-11.
                AddElement(month, Utils.ToMonthString(Utils.ToInt(month.Substring(5, 2))), month, year);
            }
        }

        protected override string Conditional(TreeElement treeElement)
        {
            // Level 1 elements are years, whose ids have the form YYYY. Deeper elements are
            // months, whose ids have the form YYYY-MM, so each is compared with the matching
            // format.
            string format = treeElement.Level == 1 ? "%Y" : "%Y-%m";
            return "strftime('" + format + "', " + TableName + "." + ColumnName + ") = " + DataFunctions.Apostrophes(treeElement.Id);
        }
    }
}
