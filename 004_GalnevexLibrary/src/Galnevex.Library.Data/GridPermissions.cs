/*
 * A grid over "_PERMISSION" rows with an option that flips ENABLED on the selected row.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data
{
    public class GridPermissions : Grid
    {
        public GridPermissions()
        {
            this.TableName = "_PERMISSION";

            this.Title = "Prawa";
            this.ImageFileName = "lock.png";
            this.AddColumn("Prawo", "TITLE");
            this.AddColumn("Dostępność", "ENABLED", GridColumnType.Boolean);

            this.AddOption(EnableChange, "Dostępność", "visible.png", "Dostępność", "Control, E", "", false);
        }

        /// <summary>
        /// Loads the selected row for update, inverts ENABLED, posts the row and reopens the grid
        /// so the change shows.
        /// </summary>
        public void EnableChange(object sender, EventArgs e)
        {
            DataRow dataRow = DataBase.Update("_PERMISSION", this.Id);
            dataRow["ENABLED"] = !Convert.ToBoolean(dataRow["ENABLED"]);
            DataBase.Post(dataRow);
            this.Open();
        }
    }
}
