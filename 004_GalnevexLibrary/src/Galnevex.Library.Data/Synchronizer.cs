using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Rejestr zmian w bazie danych do replikacji: wpisy zapisane i usunięte od ostatniego zatwierdzenia transakcji.
    /// Zatwierdzenie transakcji oznacza zarejestrowane zmiany jako przekazane.
    /// </summary>
    public class Synchronizer
    {
        private Collection<string> changes;

        public Synchronizer()
        {
            changes = new Collection<string>();
        }

        public void Post(DataRow dataRow)
        {
            changes.Add("POST " + dataRow.Table.TableName + " " + dataRow[0]);
        }

        public void Delete(string tableName, long id)
        {
            changes.Add("DELETE " + tableName + " " + id);
        }

        public void Commit()
        {
            changes.Clear();
        }
    }
}
