/*
 * A static entry point for data access that forwards almost every call to one DataBaseDriver,
 * assigned through the DataBaseDriver property before any other call. Open records the file name.
 * CreateDataSet builds the driver's DataSet and creates the Synchronizer once. Commit, Post and
 * Delete by id also notify the Synchronizer, so CreateDataSet must run before Commit or Delete by
 * id. DeleteCascade and Clipboard.Clone walk the DataSet's relations and therefore depend on it
 * too.
 */
using System;
using System.Data;
using System.IO;

namespace Galnevex.Library.Data
{
    public class DataBase
    {
        private static string fileName;
        private static DataBaseDriver dataBaseDriver;
        private static Synchronizer synchronizer;
        private static long insertCount = 0;

        public static void Open(string fileName)
        {
            DataBase.fileName = fileName;
            dataBaseDriver.Open(fileName);
        }

        /// <summary>
        /// Takes a bare file name and moves the file within its current directory: a database at
        /// "dir/a.db" renamed to "b.db" ends up at "dir/b.db". The database is closed first (which
        /// also closes Settings) and reopened at the new path.
        /// </summary>
        public static void Rename(string fileName)
        {
            Close();
            fileName = Path.Combine(Path.GetDirectoryName(DataBase.fileName), fileName);
            File.Move(DataBase.fileName, fileName);
            Open(fileName);
        }

        public static void CreateDataSet()
        {
            dataBaseDriver.CreateDataSet();

            // Created only once; later calls keep the existing instance.
            if (synchronizer == null)
                synchronizer = new Synchronizer();
        }

        public static void Close()
        {
            Settings.Close();
            dataBaseDriver.Close();
        }

        public static void BeginTransaction()
        {
            dataBaseDriver.BeginTransaction();
        }

        public static void Commit()
        {
            dataBaseDriver.Commit();
            // Unlike in Post, the synchronizer is not null-checked here.
            synchronizer.Commit();
        }

        public static void Rollback()
        {
            dataBaseDriver.Rollback();
        }

        public static void Command(string sql)
        {
            dataBaseDriver.Command(sql);
        }

        public static DataTable Select(string query)
        {
            return dataBaseDriver.Select(query);
        }

        public static DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0)
        {
            return dataBaseDriver.Select(fields, from, where, orderBy, groupBy, limit, offset);
        }

        public static DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "")
        {
            return dataBaseDriver.TopSelect(fields, from, where, orderBy, groupBy);
        }

        /// <summary>
        /// Returns null when no row matches. The value is read by the name passed as field, so
        /// field should be a single column name.
        /// </summary>
        public static object SimpleSelect(string field, string from, string where = "", string orderBy = "")
        {
            DataRow dataRow = TopSelect(field, from, where, orderBy, "");

            if (dataRow != null)
                return dataRow[field];

            return null;
        }

        public static void Delete(string tableName, string where = "")
        {
            dataBaseDriver.Delete(tableName, where);
        }

        public static void Delete(string tableName, long id)
        {
            Delete(tableName, DataFunctions.WhereIdentity(tableName, id));
            // Only this overload notifies the synchronizer; Delete with a where clause does not.
            synchronizer.Delete(tableName, id);
        }

        /// <summary>
        /// Works depth-first. For each child relation of the table, it selects the child rows whose
        /// parent key equals id and deletes each one recursively, then deletes the row itself, so
        /// children always go first. If the table is not in the DataSet, only the row itself is
        /// deleted.
        /// </summary>
        public static void DeleteCascade(string tableName, long id)
        {
            foreach (DataTable dataTableRelation in DataBase.DataSet.Tables)
            {
                if (dataTableRelation.TableName == tableName)
                {
                    foreach (DataRelation dataRelation in dataTableRelation.ChildRelations)
                    {
                        foreach (DataRow dataRow in Select(DataFunctions.Identity(dataRelation.ChildTable.TableName), dataRelation.ChildTable.TableName, DataFunctions.WhereIdentity(tableName, id)).Rows)
                            DeleteCascade(dataRelation.ChildTable.TableName, Utils.ToLong(dataRow[0]));
                    }

                    break;
                }
            }

            Delete(tableName, id);
        }

        public static DataRow Insert(DataTable dataTable)
        {
            return dataBaseDriver.Insert(dataTable);
        }

        public static DataRow Insert(string tableName)
        {
            return dataBaseDriver.Insert(tableName);
        }

        public static DataRow Update(string table, long id)
        {
            return dataBaseDriver.Update(table, id);
        }

        public static void Post(DataRow dataRow)
        {
            dataBaseDriver.Post(dataRow);

            // Post tolerates a missing synchronizer, so rows can be posted before CreateDataSet.
            if (synchronizer != null)
                synchronizer.Post(dataRow);
        }

        /// <summary>
        /// Adds a counter that grows on every call to the current ticks, so two calls within the
        /// same tick still differ. For example, ticks T with the counter at 5 gives T+5, and the
        /// counter becomes 6.
        /// </summary>
        public static long GetId()
        {
            return (DateTime.Now.Ticks + insertCount++);
        }

        public static DataBaseDriver DataBaseDriver
        {
            get { return dataBaseDriver; }
            set { dataBaseDriver = value; }
        }

        public static DataSet DataSet
        {
            get { return dataBaseDriver.DataSet; }
        }

        public static bool Active
        {
            get { return dataBaseDriver.IsActive(); }
        }

        public static DataBaseEngine DataBaseEngine
        {
            get { return dataBaseDriver.GetDataBaseEngine(); }
        }

        public static string FileName
        {
            get { return fileName; }
        }
    }
}
