/*
 * Loads, once in the constructor, the enabled _REMINDER rows dated today or earlier, then steps
 * through them: Next moves a cursor, Description reads the current row and Save writes a new date
 * and flag back to it by ID__REMINDER.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data
{
    public class Reminder
    {
        private DataTable dataTable;
        private int counter;

        public Reminder()
        {
            dataTable = DataBase.Select("*", "_REMINDER", "ENABLED = 1 AND DATE <= date('now')",
                "", "", 0);
        }

        public bool Next()
        {
            // Post-increment: the first call compares 0 and leaves counter at 1, so counter - 1 is
            // always the row just reached.
            return counter++ < dataTable.Rows.Count;
        }

        public string Description
        {
            get
            {
                return dataTable.Rows[counter - 1]["DESCRIPTION"].ToString();
            }
        }

        public void Save(DateTime dateTime, bool enabled)
        {
            DataRow row = DataBase.Update("_REMINDER", Convert.ToInt64(dataTable.Rows[counter - 1]["ID__REMINDER"]));
            row["DATE"] = dateTime.ToString("yyyy-MM-dd");
            row["ENABLED"] = enabled;
            DataBase.Post(row);
        }
    }
}
