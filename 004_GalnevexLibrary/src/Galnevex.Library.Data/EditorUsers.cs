/*
 * An editor for "_USER" rows. Create adds the basic user fields, then lets the owning GridUsers
 * pass this editor to Configuration.ExtendUsers for extra fields, then adds the permissions grid
 * and a history section. OwnerView must be a GridUsers; otherwise the cast yields null and the
 * call throws.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data
{
    public class EditorUsers : Editor
    {

        public EditorUsers()
        {
            this.TableName = "_USER";
            this.DescriptionColumnName = "USERNAME";
            this.ImageFileName = "groupofusers.png";
        }

        protected override void Create()
        {
            base.Create();

            this.AddSection("Dane podstawowe");

            this.AddDataField("Nazwa użytkownika", "USERNAME", EditorFieldType.String, true);
            this.AddDataField("Hasło", "PASSWORD", EditorFieldType.String);
            this.AddDataField("Imię", "FIRST_NAME", EditorFieldType.String);
            this.AddDataField("Nazwisko", "LAST_NAME", EditorFieldType.String);
            this.AddDataField("Aktywny", "ACTIVE", EditorFieldType.Boolean);

            (this.OwnerView as GridUsers).ExtendUsers(this);

            this.AddSection("Prawa", new GridPermissions());

            this.AddSection("Historia operacji");
        }

        private void AddPermission(string name, string title, bool enabled = true)
        {
            DataRow dataRow = DataBase.Insert("_PERMISSION");
            dataRow["ID__USER"] = this.Id;
            dataRow["NAME"] = name;
            dataRow["TITLE"] = title;
            dataRow["ENABLED"] = enabled;
            DataBase.Post(dataRow);
        }

        /// <summary>
        /// Only on insert, this writes four enabled "_PERMISSION" rows linked through ID__USER to
        /// this editor's Id, posting each row separately.
        /// </summary>
        protected override void SetDefault()
        {
            if (this.EditorMode == EditorMode.Insert)
            {
                AddPermission("INSERT", "Dodawanie nowych wpisów");
                AddPermission("UPDATE", "Modyfikowanie wpisów");
                AddPermission("DELETE", "Usuwanie wpisów");
                AddPermission("CONFIGURATION", "Dostęp do konfiguracji");
            }
        }
    }
}
