/*
 * The abstract contract a database engine implements for DataBase. The base class keeps the shared
 * DataSet, with EnforceConstraints turned off, and the name passed to Open. Concrete drivers fill
 * the DataSet in CreateDataSet and can reset it with ClearDataSet.
 */
using System.Data;

namespace Galnevex.Library.Data
{
    public abstract class DataBaseDriver
    {
        protected DataSet dataSet;
        private string dataBaseName;

        public DataBaseDriver()
        {
            this.dataSet = new DataSet();
            // With constraints off, the DataSet does not check its constraints when rows are
            // loaded or changed.
            this.dataSet.EnforceConstraints = false;
        }

        /// <summary>
        /// Overrides should call this base method so that DataBaseName stays set.
        /// </summary>
        public virtual void Open(string fileName)
        {
            this.dataBaseName = fileName;
        }

        public abstract void CreateDataSet();

        public virtual void Close()
        {
        }

        public abstract bool IsActive();

        public abstract bool IsTransaction();

        public abstract void BeginTransaction();

        public abstract void Commit();

        public abstract void Rollback();

        public abstract void Command(string sql);

        public abstract DataTable Select(string query);

        public abstract DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0);

        public abstract DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "");

        public abstract object SimpleSelect(string field, string from, string where = "", string orderBy = "", string groupBy = "");

        public abstract void Delete(string tableName, string where = "");

        public abstract DataRow Insert(DataTable dataTable, SetDataRowDelegate setDataRow = null);

        public abstract DataRow Insert(string table, SetDataRowDelegate setDataRow = null);

        public abstract DataRow Update(string table, long id);

        public abstract void Post(DataRow dataRow);

        public abstract DataBaseEngine GetDataBaseEngine();

        /// <summary>
        /// Relations are removed before tables, so no table is still part of a relation when the
        /// tables are cleared.
        /// </summary>
        protected void ClearDataSet()
        {
            this.dataSet.Relations.Clear();
            this.dataSet.Tables.Clear();
        }

        /// <summary>
        /// A non-virtual helper that turns an id into the identity where clause and calls the
        /// abstract Delete.
        /// </summary>
        public void Delete(string tableName, long id)
        {
            this.Delete(tableName, DataFunctions.WhereIdentity(tableName, id));
        }

        public DataSet DataSet
        {
            get { return this.dataSet; }
        }

        public string DataBaseName
        {
            get { return this.dataBaseName; }
        }
    }
}
