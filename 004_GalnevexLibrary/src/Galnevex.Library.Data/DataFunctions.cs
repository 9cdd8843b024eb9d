/*
 * Builds SQL text fragments by string concatenation, and runs small helper queries and in-memory
 * row searches. The condition builders (And, Or, In, WhereEquals and the rest) return strings
 * meant to be nested and passed as the where argument of DataBase.Select and DataBase.TopSelect.
 * Function, StringList and the InsertUpdateIfExists overloads make those calls. Search, Sums and
 * Round work on DataTable rows that are already loaded, and they use DataTable.Select filter
 * syntax instead of SQL. Values go into the text directly, so quoting depends on which builder a
 * caller picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Galnevex.Library.Data
{
    public class DataFunctions
    {
        public static object Function(string name, string field, string from, string where = "")
        {
            // Function(name, field) yields text such as "MAX(Price)". The result is the first
            // column of the first returned row, or null when TopSelect returns no row.
            DataRow dataRow = DataBase.TopSelect(Function(name, field), from, where, "", "");

            if (dataRow == null)
                return null;
            else
                return dataRow[0];
        }

        public static object Min(string field, string from, string where = "")
        {
            return Function("MIN", field, from, where);
        }

        public static object Max(string field, string from, string where = "")
        {
            return Function("MAX", field, from, where);
        }

        public static object Sum(string field, string from, string where = "")
        {
            // TOTAL is SQLite's sum aggregate, which returns 0.0 instead of NULL when no rows
            // match.
            return Function("TOTAL", field, from, where);
        }

        public static long Count(string from, string where = "")
        {
            return Utils.ToLong(Function("COUNT", "*", from, where));
        }

        // /*-- And Statement --*/

        public static string And(string operand1, string operand2)
        {
            // Empty operands drop out, so conditions can be chained without checks. And("A = 1",
            // "") gives "A = 1", and And("A = 1", "B = 2") gives "A = 1 AND B = 2".
            if (operand1 != "" && operand2 != "")
                return operand1 + " AND " + operand2;
            else if (operand1 != "" && operand2 == "")
                return operand1;
            else if (operand1 == "" && operand2 != "")
                return operand2;
            else
                return "";
        }

        public static string And(string operand1, string operand2, string operand3)
        {
            // Nesting keeps the empty-operand rule, so the operands "", "A" and "B" give "A AND
            // B".
            return And(And(operand1, operand2), operand3);
        }

        // /*-- Or Statement --*/

        public static string Or(string operand1, string operand2)
        {
            // The parentheses keep the OR grouped once it is joined by And: And("X", Or("A", "B"))
            // gives "X AND (A OR B)".
            if (operand1 != "" && operand2 != "")
                return "(" + operand1 + " OR " + operand2 + ")";
            else if (operand1 != "" && operand2 == "")
                return operand1;
            else if (operand1 == "" && operand2 != "")
                return operand2;
            else
                return "";
        }

        public static string In(string variable, string list)
        {
            // A list already wrapped in parentheses, such as a subquery "(SELECT ...)", is used as
            // it is. Otherwise In("ID", "1,2") gives "ID IN (1,2)".
            if (list != null && list.Length >= 2 && list[0] == '(' && list[list.Length - 1] == ')')
                return variable + " IN " + list;
            else
                return variable + " IN (" + list + ")";
        }

        public static string NotIn(string variable, string list)
        {
            if (list != null && list.Length >= 2 && list[0] == '(' && list[list.Length - 1] == ')')
                return variable + " NOT IN " + list;
            else
                return variable + " NOT IN (" + list + ")";
        }

        public static string Bracket(string command)
        {
            // Empty text stays empty, so a missing condition never becomes "()".
            if (command.Length > 0)
                return "(" + command + ")";
            else
                return "";
        }

        public static string[] StringList(string field, string tableName, string where = "", string orderBy = "", string groupBy = "")
        {
            DataTable dataTable = DataBase.Select(field, tableName, where, orderBy, groupBy, 0);
            // Takes one entry per row from the first column, so field should select the wanted
            // column first.
            string[] stringList = new string[dataTable.Rows.Count];
            for (int i = 0; i < dataTable.Rows.Count; i++)
                stringList[i] = dataTable.Rows[i][0].ToString();

            return stringList;
        }

        /// <summary>
        /// Wraps the argument without escaping it; callers double any embedded apostrophes first,
        /// as Search does.
        /// </summary>
        public static string Apostrophes(string argument)
        {
            return "'" + argument + "'";
        }

        public static string Function(string name, string arg)
        {
            return name + "(" + arg + ")";
        }

        /// <summary>
        /// Key columns follow this naming: Identity("Client") gives "ID_Client", and
        /// ParentIdentity("Client") gives "ID_Client_ID".
        /// </summary>
        public static string Identity(string table)
        {
            return "ID_" + table;
        }


        public static string ParentIdentity(string table)
        {
            return "ID_" + table + "_ID";
        }

        public static string WhereIn(string field, string values)
        {
            return field + " IN (" + values + ")";
        }

        public static string WhereEquals(string field, string value)
        {
            // A value with no double quote is double-quoted as it is. One containing a double
            // quote is single-quoted with its apostrophes doubled instead. Because LIKE is used, %
            // and _ in the value still act as wildcards.
            if (value.IndexOf("\"") < 0)
                return field + " LIKE \"" + value + "\"";
            else
                return field + " LIKE '" + value.Replace("'", "''") + "'";
        }

        public static string WhereEquals(string field, float value)
        {
            // Invariant culture keeps a dot as the separator, so 1.5 gives "Price = 1.5" even
            // where the current culture would write "1,5".
            return field + " = " + value.ToString(CultureInfo.InvariantCulture);
        }

        public static string WhereEquals(string field, long value)
        {
            return field + " = " + value.ToString();
        }

        public static string WhereEquals(string field, bool value)
        {
            // False is written as "<> TRUE" rather than "= FALSE".
            if (value)
                return field + " = TRUE";
            else
                return field + " <> TRUE";
        }

        public static string WhereNotEquals(string field, long value)
        {
            return field + " <> " + value.ToString();
        }

        public static string WhereNotEquals(string field, string value)
        {
            // The value is always double-quoted, with any embedded double quotes doubled.
            return "NOT (" + field + " LIKE \"" + value.Replace("\"", "\"\"") + "\")";
        }

        public static string Like(string field, string pattern)
        {
            // Matches the pattern anywhere in the field: Like("Name", "O'Neil") gives Name LIKE
            // '%O''Neil%'.
            return field + " LIKE '%" + pattern.Replace("'", "''") + "%'";
        }

        public static string WhereIdentity(string table, long id)
        {
            return Identity(table) + " = " + id.ToString();
        }

        public static string WhereNotIdentity(string table, long id)
        {
            return Identity(table) + " <> " + id.ToString();
        }

        /// <summary>
        /// Nazwa pierwszej tabeli po FROM w zapytaniu; pusty tekst, gdy zapytanie jej nie ma.
        /// </summary>
        public static string TableName(string query)
        {
            // The captured name may not contain whitespace, commas, semicolons or parentheses. A
            // FROM followed by a subquery therefore fails, and the search moves to the next FROM:
            // "SELECT * FROM (SELECT a FROM t)" gives "t". Surrounding backticks and square
            // brackets are trimmed, so "FROM [Orders]" gives "Orders".
            Match match = Regex.Match(query, @"\bFROM\s+([^\s,;()]+)", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Groups[1].Value.Trim('`', '[', ']');
            else
                return "";
        }

        public static string FieldName(string field)
        {
            // Looks for an alias with a case-sensitive match: "SUM(x) AS Total" gives "Total". A
            // lower-case " as ", or an " AS " at position 0, leaves field unchanged.
            int indexAs = field.IndexOf(" AS ");
            if (indexAs > 0)
                return field.Substring(indexAs + 4, field.Length - indexAs - 4);
            else
                return field;
        }

        public static DataRow Search(DataTable dataTable, string fieldName, object value)
        {
            DataRow[] dataRows;

            // Builds a DataTable.Select filter that depends on the value's type. An empty string
            // also matches NULL cells, and other strings have their apostrophes doubled before
            // quoting. Dates are wrapped in # signs, and other values use invariant culture, so
            // 2.5 gives "Amount = 2.5".
            if (value == null)
                dataRows = dataTable.Select(fieldName + " IS NULL");
            else if (value is string)
            {
                if (value.ToString().Length == 0)
                    dataRows = dataTable.Select(fieldName + " = '' OR " + fieldName + " IS NULL");
                else
                    dataRows = dataTable.Select(fieldName + " = " + DataFunctions.Apostrophes(value.ToString().Replace("'", "''")));
            }
            else if (value is DateTime)
                dataRows = dataTable.Select(fieldName + " = #" + ((DateTime)value).ToString(CultureInfo.InvariantCulture) + "#");
            else
                dataRows = dataTable.Select(fieldName + " = " + Convert.ToString(value, CultureInfo.InvariantCulture));

            if (dataRows.Length == 0)
                return null;
            else
                return dataRows[0];
        }

        public static DataRow InsertUpdateIfExists(DataTable dataTable, string fieldName, object value)
        {
            DataRow dataRow = Search(dataTable, fieldName, value);

            if (dataRow != null)
            {
                // The found row is put into edit mode, so the caller fills the fields the same way
                // whether the row is new or existing. The caller must end or cancel the edit
                // afterwards.
                dataRow.BeginEdit();
                return dataRow;
            } 
            else
                return DataBase.Insert(dataTable.TableName);
        }

        public static DataRow InsertUpdateIfExists(string tableName, string fieldName, long id)
        {
            // Looks the row up by a numeric column through TopSelect, instead of searching a table
            // that is already loaded.
            DataRow dataRow = DataBase.TopSelect("*", tableName, DataFunctions.WhereEquals(fieldName, id), "", "");
            if (dataRow != null)
                dataRow.BeginEdit();
            else
                dataRow = DataBase.Insert(tableName);

            return dataRow;
        }

        public static DataRow InsertUpdateIfExists(string tableName)
        {
            // With no filter, the first row of the table is edited, or a new one is added when the
            // table is empty.
            DataRow dataRow = DataBase.TopSelect("*", tableName, "", "", "");
            if (dataRow != null)
                dataRow.BeginEdit();
            else
                dataRow = DataBase.Insert(tableName);

            return dataRow;
        }

        public static decimal Sum(DataRow dataRow, string fields)
        {
            decimal value = 0;
            // Field names are comma-separated and trimmed, so "Net, Vat" adds the Net and Vat
            // columns.
            string[] list = fields.Split(',');

            for (int i = 0; i < list.Length; i++)
            {
                value += Utils.ToDecimal(dataRow[list[i].Trim()]);
            }

            return value;
        }

        public static decimal Sum(Editor editor, string fields)
        {
            decimal value = 0;
            string[] list = fields.Split(',');

            for (int i = 0; i < list.Length; i++)
            {
                // Sums the same way over the editor's fields, reading each one through AsDecimal.
                value += editor[list[i].Trim()].AsDecimal;
            }

            return value;
        }

        public static IDictionary<string, decimal> Sums(DataTable dataTable, string fields, string where = "") 
        {
            IDictionary<string, decimal> sum = new Dictionary<string, decimal>();

            string[] list = fields.Split(',');
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = list[i].Trim();
            }

            // Dictionary.Add throws ArgumentException if a name is listed twice, as in "Net, Net".
            foreach (string name in list)
                sum.Add(name, 0);

            // An empty where makes DataTable.Select return every row.
            foreach (DataRow dataRow in dataTable.Select(where))
            {
                foreach (string name in list)
                {
                    sum[name] += Utils.ToDecimal(dataRow[name]);
                }
            }

            return sum;
        }

        public static IDictionary<string, int> Round(IDictionary<string, decimal> sum)
        {
            IDictionary<string, int> roundSum = new Dictionary<string, int>();
            foreach (string key in sum.Keys)
            {
                // Math.Round uses banker's rounding by default, so 2.345 becomes 2.34 before
                // Utils.ToInt converts it.
                roundSum.Add(key, Utils.ToInt(Math.Round(sum[key], 2)));
            }

            return roundSum;
        }

    }
}
