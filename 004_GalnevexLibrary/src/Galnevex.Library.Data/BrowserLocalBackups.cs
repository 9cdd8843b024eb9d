/*
 * Fills a grid from backup files rather than from a database table. OpenGrid builds an in-memory
 * KOPIA table from FileNames. The Przywróć option asks for confirmation and passes the chosen file
 * name to Restore, which hands the full path to RestoreDelegate. FileNames and Restore are virtual
 * so a subclass can list and restore backups from elsewhere. RestoreDelegate has to be assigned
 * before any restore is attempted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Kopie danych w folderze kopii (ustawienie Program.BackupDirectory), najnowsze pierwsze, z przywracaniem zaznaczonej kopii.
    /// </summary>
    public class BrowserLocalBackups : Browser
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public BrowserLocalBackups()
        {
            TableName = "KOPIA";
            Title = "Kopie danych";
            ImageFileName = "export.png";
            IsDelete = false;
            IsPaste = false;

            AddColumn(DataFunctions.Identity(TableName));
            AddColumn("Nazwa pliku", "PLIK");

            AddOption(Przywroc, "Przywróć", "import.png", "", "", "Kliknij, aby przywrócić dane z zaznaczonej kopii", true);
        }

        /// <summary>
        /// Przywracanie danych z pliku kopii, dostarczane przez interfejs; zwraca true, gdy dane przywrócono.
        /// </summary>
        public static Func<string, bool> RestoreDelegate { get; set; }

        /// <summary>
        /// Wczytaj listę kopii zamiast tabeli bazy danych.
        /// </summary>
        public override void OpenGrid()
        {
            DataTable dataTable = CreateDataTable(TableName);
            foreach (string fileName in FileNames())
            {
                DataRow dataRow = dataTable.NewRow();
                // Identities run 1..n in list order, because Rows.Count grows by one after each
                // Add: the newest file gets 1, the next 2.
                dataRow[DataFunctions.Identity(TableName)] = dataTable.Rows.Count + 1;
                dataRow["PLIK"] = fileName;
                dataTable.Rows.Add(dataRow);
            }

            // DataTable is assigned before AfterOpen and OnOpen run, so both see the finished
            // list.
            DataTable = dataTable;
            AfterOpen();
            if (OnOpen != null)
            {
                OnOpen();
            }
        }

        /// <summary>
        /// Nazwy plików kopii, najnowsze pierwsze.
        /// </summary>
        protected virtual IEnumerable<string> FileNames()
        {
            string directory = Settings.ReadString("Program", "BackupDirectory");
            if (!Directory.Exists(directory))
            {
                // A missing folder yields an empty list instead of letting GetFiles throw.
                return new string[0];
            }
            // Only *.zbd files are listed, newest first by last write time. Only bare names are
            // kept, so Restore must join each name with the folder again.
            return Directory.GetFiles(directory, "*.zbd").OrderByDescending(File.GetLastWriteTime).Select(Path.GetFileName);
        }

        /// <summary>
        /// Przywróć dane z kopii o podanej nazwie pliku.
        /// </summary>
        protected virtual bool Restore(string fileName)
        {
            return RestoreDelegate(Path.Combine(Settings.ReadString("Program", "BackupDirectory"), fileName));
        }

        private void Przywroc(object sender, EventArgs e)
        {
            // Only the first selected row is handled, because both branches return. With no
            // selection nothing happens, and answering No stops without restoring.
            foreach (DataRow dataRow in SelectedRows)
            {
                if (!Controller.QuestionYesNo("Czy przywrócić dane z kopii \"" + dataRow["PLIK"] + "\"? Bieżące dane zostaną zastąpione."))
                {
                    return;
                }
                if (Restore(dataRow["PLIK"].ToString()))
                {
                    Controller.Information("Dane zostały przywrócone z kopii.");
                }
                else
                {
                    Controller.Error("Nie udało się przywrócić danych z kopii.");
                }
                return;
            }
        }
    }
}
