/*
 * An editor that edits application settings instead of table rows. Every field's column name has
 * the form "Section.Key": LoadData splits it to read Settings, and SaveData splits it to write
 * Settings and then calls Settings.Post. Create adds predefined tabs for printer, mail, backup and
 * user settings unless EnablePredefineTabs is false. The users tab receives this instance through
 * GridUsers, so an override of ExtendUsers can add fields to the user editor.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data
{
    public class Configuration : Editor
    {
        private bool enablePredefineTabs;
        private string newTitle;
        private EditorSection printStyle;

        public Configuration()
        {
            ImageFileName = "configure.png";
            EnablePredefineTabs = true;
            newTitle = "Konfiguracja";
        }

        /// <summary>
        /// ExplodeParam turns each column name used here into a Settings section and key, so each
        /// must contain a dot.
        /// </summary>
        protected override void Create()
        {
            if (EnablePredefineTabs)
            {
                AddSection("Styl wydruków");

                AddDataField("Czcionka", "Printer.FontFamily", new string[] { "Arial", "Courier New", "Times New Roman" }, true);
                AddDataField("Rozmiar czcionki", "Printer.FontSize", new string[] { "Mała", "Średnia", "Wielka" }, true);
                AddDataField("Margines górny [mm]", "Printer.MarginTop", EditorFieldType.Float);
                AddDataField("Margines prawy [mm]", "Printer.MarginRight", EditorFieldType.Float);
                AddDataField("Margines dolny [mm]", "Printer.MarginBottom", EditorFieldType.Float);
                AddDataField("Margines lewy [mm]", "Printer.MarginLeft", EditorFieldType.Float);
                AddDataField("Stosuj wypełnienie nagłówków", "Printer.FillHeaders", EditorFieldType.Boolean);
                AddDataField("Drukuj stopkę", "Printer.PrintFooter", EditorFieldType.Boolean);

                AddSection("Poczta e-mail");

                AddDataField("Serwer SMTP", "Mail.Server", EditorFieldType.String);
                AddDataField("Port", "Mail.Port", EditorFieldType.Integer);
                AddDataField("Połączenie szyfrowane (SSL)", "Mail.SSL", EditorFieldType.Boolean);
                AddDataField("Użytkownik", "Mail.User", EditorFieldType.String);
                AddDataField("Hasło", "Mail.Password", EditorFieldType.String);

                // The backup and user tabs carry their own views, and GridUsers is given this
                // instance so the ExtendUsers hook can be reached from the user editor.
                AddSection("Archiwizacja", new BrowserLocalBackups());

                AddDataField("Folder kopii danych", "Program.BackupDirectory", EditorFieldType.String);
                AddDataField("Kopia danych przy zamykaniu programu co ile dni (0 - nigdy)", "BackupFrequency.BackupOnClose", EditorFieldType.Integer);
                AddDataField("Eksport danych na zewnętrzny nośnik co ile dni (0 - nigdy)", "BackupFrequency.Copy", EditorFieldType.Integer);

                AddSection("Użytkownicy", new GridUsers(this));
            }
        }

        public void AddDataField(string caption, string section, string key)
        {
            this.AddDataField(caption, section, key, EditorFieldType.String);
        }

        /// <summary>
        /// These overloads join section and key with a dot to form the column name that
        /// ExplodeParam later splits. The section must not contain a dot: section "A.B" with key
        /// "C" would split at the first dot into "A" and "B.C".
        /// </summary>
        public void AddDataField(string caption, string section, string key, EditorFieldType editorFieldType, bool required = false)
        {
            this.AddDataField(caption, section + "." + key, editorFieldType, required);
        }

        public void AddDataField(string caption, string section, string key, string fieldListKey, string fieldListText, string tableList, string whereList = "", string orderByList = "", bool required = false)
        {
            this.AddDataField(caption, section + "." + key, fieldListKey, fieldListText, tableList, whereList, orderByList, required);
        }

        public void AddDataField(string caption, string section, string key, Collection<DataFieldListItem> dataFieldListItems, bool required = false)
        {
            base.AddDataField(caption, section + "." + key, dataFieldListItems, required);
        }

        public void AddDataField(string caption, string section, string key, string fieldListKey, string fieldListText, string tableList, string whereList = "", string orderByList = "", bool required = false, Type dictionary = null, string dictionaryField = "", bool isEditable = false)
        {
            this.AddDataField(caption, section + "." + key, fieldListKey, fieldListText, tableList, whereList, orderByList, required, dictionary, dictionaryField, isEditable);
        }

        /// <summary>
        /// Splits at the first dot, so "Printer.FontSize" gives "Printer" and "FontSize". A path
        /// with no dot makes IndexOf return -1, and Substring then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void ExplodeParam(string path, out string section, out string key)
        {
            section = path.Substring(0, path.IndexOf('.'));
            key = path.Substring(path.IndexOf('.') + 1);
        }

        protected override void LoadData()
        {
            foreach (EditorField editorField in Fields)
            {
                if (!editorField.IsSeparator)
                {
                    string section;
                    string key;
                    ExplodeParam(editorField.ColumnName, out section, out key);
                    // Missing settings load as an empty string.
                    this[editorField.ColumnName].Value = Settings.ReadString(section, key, "");
                }
            }
        }

        protected override void SaveData()
        {
            foreach (EditorField editorField in Fields)
            {
                if (!editorField.IsSeparator)
                {
                    string section;
                    string key;
                    ExplodeParam(editorField.ColumnName, out section, out key);
                    Settings.WriteString(section, key, this[editorField.ColumnName].AsString);
                }
            }

            // Hidden fields are written too, without the separator check used for visible fields.
            foreach (EditorField editorField in Hiddens)
            {
                string section;
                string key;
                ExplodeParam(editorField.ColumnName, out section, out key);
                Settings.WriteString(section, key, this[editorField.ColumnName].AsString);
            }

            // Post runs once, after all writes.
            Settings.Post();
        }

        /// <summary>
        /// Empty hook called while the user editor builds its fields; override it to add fields
        /// there.
        /// </summary>
        public virtual void ExtendUsers(EditorUsers users)
        {

        }

        /// <summary>
        /// Rolls back the database transaction, cancels the edit and marks the editor as
        /// Rollbacked, in that order.
        /// </summary>
        public override void Rollback()
        {
            DataBase.Rollback();
            Cancel();
            EditorMode = EditorMode.Rollbacked;
        }

        /// <summary>
        /// Backed by its own field, set in the constructor, instead of the inherited title.
        /// </summary>
        public override string Title
        {
            get { return this.newTitle; }
            set { this.newTitle = value; }
        }

        public bool EnablePredefineTabs
        {
            get { return this.enablePredefineTabs; }
            set { this.enablePredefineTabs = value; }
        }
    }
}
