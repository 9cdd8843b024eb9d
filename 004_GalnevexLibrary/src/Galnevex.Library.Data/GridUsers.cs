/*
 * A browser over "_USER" rows that uses EditorUsers for editing and keeps the Configuration that
 * created it. ExtendUsers forwards the user editor to that Configuration so its override can add
 * fields.
 */
using System;

namespace Galnevex.Library.Data
{
    public class GridUsers : Browser
    {
        Configuration configuration;

        public GridUsers(Configuration configuration)
        {
            this.configuration = configuration;

            this.TableName = "_USER";

            this.Editor = typeof(EditorUsers);

            this.Title = "Użytkownicy";
            this.ImageFileName = "groupofusers.png";
            this.AddColumn("Nazwa użytkownika", "USERNAME");
            this.AddColumn("Imię", "FIRST_NAME", GridColumnType.LongText);
            this.AddColumn("Nazwisko", "LAST_NAME", GridColumnType.LongText);
            this.AddColumn("Aktywny", "ACTIVE", GridColumnType.Boolean);
        }

        public void ExtendUsers(EditorUsers users)
        {
            this.configuration.ExtendUsers(users);
        }
    }
}
