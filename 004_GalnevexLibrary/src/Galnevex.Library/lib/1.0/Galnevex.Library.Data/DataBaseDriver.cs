using System.Data;

namespace Galnevex.Library.Data
{
    public abstract class DataBaseDriver
    {
        protected DataSet dataSet;

        public DataBaseDriver()
        {
            this.dataSet = new DataSet();
            this.dataSet.EnforceConstraints = false;
        }

        public abstract void Open(string fileName);

        public abstract void CreateDataSet();

        public abstract void Close();

        public abstract void BeginTransaction();

        public abstract void Commit();

        public abstract void Rollback();

        public abstract void Command(string sql);

        public abstract DataTable Select(string query);

        public abstract DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0);

        public abstract DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "");

        public abstract void Delete(string tableName, string where = "");

        public abstract DataRow Insert(DataTable dataTable);

        public abstract DataRow Insert(string table);

        public abstract DataRow Update(string table, long id);

        public abstract void Post(DataRow dataRow);

        public void Delete(string tableName, long id)
        {
            this.Delete(tableName, DataFunctions.WhereIdentity(tableName, id));
        }

        public DataSet DataSet
        {
            get { return this.dataSet; }
        }
    }
}
