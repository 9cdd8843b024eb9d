/*
 * A static single-entry clipboard that remembers a table name and a row id, marked as copy or cut.
 * Paste duplicates that row with Clone, which also copies the child rows found through the
 * DataSet's relations. For a cut, Paste then deletes the source with DeleteCascade and empties the
 * clipboard. A copied entry stays available for repeated pastes.
 */
using System.Data;

namespace Galnevex.Library.Data
{
    public class Clipboard
    {
        private static string tableName;
        private static long identity;
        private static ClipboardMethod clipboardMethod;
        private static bool isEmpty = true;

        public static void Copy(string tableName, long identity)
        {
            Clipboard.tableName = tableName;
            Clipboard.identity = identity;
            Clipboard.clipboardMethod = ClipboardMethod.Copy;
            Clipboard.isEmpty = false;
        }

        public static void Cut(string tableName, long identity)
        {
            Clipboard.tableName = tableName;
            Clipboard.identity = identity;
            Clipboard.clipboardMethod = ClipboardMethod.Cut;
            Clipboard.isEmpty = false;
        }

        /// <summary>
        /// Copies every row matching id and skips the table's identity column, so each insert keeps
        /// its new key. With replace and subTable set, rows are selected by the parent's key column
        /// instead; the recursive call uses this to find children of the old parent and re-point
        /// them to newId. Column 0 of the new row is read as its id before Post. Returns the id of
        /// the last row cloned, or 0 when nothing matched.
        /// </summary>
        public static long Clone(string tableName, long id, bool replace = false, bool subTable = false, string subTableName = "", long newId = 0)
        {
            long cloneId = 0;
            DataTable dataTable;

            if (replace && subTable)
                dataTable = DataBase.Select("*", tableName, DataFunctions.WhereIdentity(subTableName, id), "", "", 0);
            else
                dataTable = DataBase.Select("*", tableName, DataFunctions.WhereIdentity(tableName, id), "", "", 0);

            foreach (DataRow dataRow in dataTable.Rows)
            {
                DataRow newDataRow = DataBase.Insert(tableName);

                foreach (DataColumn dataColumn in dataTable.Columns)
                    if (dataColumn.ColumnName != DataFunctions.Identity(tableName))
                        newDataRow[dataColumn.ColumnName] = dataRow[dataColumn.ColumnName];

                if (replace)
                    newDataRow[DataFunctions.Identity(subTableName)] = newId;

                cloneId = Utils.ToLong(newDataRow[0]);
                DataBase.Post(newDataRow);

                foreach (DataTable dataTableRelation in DataBase.DataSet.Tables)
                {
                    if (dataTableRelation.TableName == tableName)
                    {
                        foreach (DataRelation dataRelation in dataTableRelation.ChildRelations)
                        {
                            // Recurses into each child table, passing the old row's key to find
                            // the children and the new row's key to attach the copies.
                            Clone(dataRelation.ChildTable.TableName, Utils.ToLong(dataRow[DataFunctions.Identity(tableName)]), true, true, tableName, Utils.ToLong(newDataRow[0]));
                        }
                    }
                }
            }

            return cloneId;
        }

        /// <summary>
        /// Returns 0 without changes if the clipboard holds a different table. With a master table,
        /// the copy's master key column is set to filterId, which places it under the current
        /// master.
        /// </summary>
        public static long Paste(string tableName, string masterTableName, long filterId)
        {
            long id = 0;

            if (Clipboard.tableName != tableName)
                return id;

            if (masterTableName == null || masterTableName.Length == 0)
                id = Clone(tableName, Clipboard.identity);
            else
                id = Clone(tableName, Clipboard.identity, true, false, masterTableName, filterId);

            if (Clipboard.clipboardMethod == ClipboardMethod.Cut)
            {
                DataBase.DeleteCascade(tableName, Clipboard.identity);
                Clipboard.isEmpty = true;
            }

            return id;
        }

        public static bool IsEmpty
        {
            get { return Clipboard.isEmpty; }
        }
    }
}
