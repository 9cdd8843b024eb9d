/*
 * Rewrites a numbering column so that rows in a year or a month, matched as date text, are
 * numbered 1, 2, 3 and so on in sort order.
 */
namespace Galnevex.Library.Data
{
    public class Renumber
    {
        /// <summary>
        /// Updates every selected row inside a single transaction, counting from 1 in orderBy
        /// order.
        /// </summary>
        private void Process(string column, string tableName, string orderBy, string where = "")
        {
            int no = 1;
            DataBase.BeginTransaction();
            foreach (System.Data.DataRow row in DataBase.Select("*", tableName, where, orderBy, "", 0).Rows)
            {
                row.BeginEdit();
                row[column] = no++;
                DataBase.Post(row);
            }
            DataBase.Commit();
        }

        public void Month(int year, int month, string column, string tableName, string dataField, string orderBy, string where = "")
        {
            // Matches dates stored as "yyyy-MM-dd" text. For month 3 the pattern ends in "-03-%".
            Process(column, tableName, orderBy, DataFunctions.And(dataField + " LIKE '" + year.ToString() + "-" + Utils.IntToStringLeadingZeros(month, 2) + "-%'", where));
        }

        public void Year(int year, string column, string tableName, string dataField, string orderBy, string where = "")
        {
            Process(column, tableName, orderBy, DataFunctions.And(dataField + " LIKE '" + year.ToString() + "-%'", where));
        }
    }
}
