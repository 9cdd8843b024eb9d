/*
 * Lists and edits file attachments stored in the _ATTACHMENT table, with the file's bytes held in
 * the DATA column. To open an attachment, the grid and the editor both write the bytes to a
 * "temp_"-prefixed file in the current directory and pass that name to Process.Start. Any error is
 * reported through Controller.Error with the base exception's message.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Galnevex.Library.Data
{
    public class GridAttachment : Grid
    {
        public GridAttachment() : base()
        {
            Attachments = true;

            TableName = "_ATTACHMENT";
            Title = "Załączniki";
            ImageFileName = "attachment.png";
            Editor = typeof(EditorAttachment);
            AddColumn("Nazwa pliku", "FILENAME", GridColumnType.LongText);
            AddColumn("Typ pliku", "TYPE", GridColumnType.Text);
            AddColumn("Data pliku", "DATETIME", GridColumnType.Date);
            AddColumn("Opis", "DESCRIPTION", GridColumnType.LongText);
            AddOption(OpenFile, "Otwórz", "fileopen.png", "Otwórz załącznik...", "O, Control", "Kliknij, aby otworzyć załącznik...");
        }

        public void OpenFile(object sender, EventArgs e)
        {
            try
            {
                // The row is fetched again by Id, because the grid columns do not include DATA.
                var dataRow = DataBase.TopSelect("*", TableName, DataFunctions.WhereIdentity(TableName, Id), "", "");
                if (dataRow != null && dataRow["DATA"] != null)
                {
                    // The relative name puts the file in the current working directory. A later
                    // open of the same name overwrites it.
                    string fileName = "temp_" + dataRow["FILENAME"].ToString();
                    System.IO.File.WriteAllBytes(fileName, (byte[])dataRow["DATA"]);
                    Process.Start(fileName);
                }
            }
            catch (Exception exception)
            {
                Controller.Error("Nie udało się otworzyć załącznika (" + exception.GetBaseException().Message + ").");
            }
        }
    }

    public class EditorAttachment : Editor
    {
        public EditorAttachment()
        {
            TableName = "_ATTACHMENT";
            DescriptionColumnName = "FILENAME";
            ImageFileName = "attachment.png";
        }

        protected override void Create()
        {
            AddSection("Dane podstawowe");
            AddDataField("Plik", "DATA", EditorFieldType.File, false);
            AddDataField("Opis", "DESCRIPTION", EditorFieldType.LongText, false);
        }

        /// <summary>
        /// Fills every stored column from the chosen file, whatever columnName is. For
        /// "report.pdf", TYPE becomes "PDF" and DATETIME the last write date formatted as
        /// "yyyy-MM-dd".
        /// </summary>
        public override void LoadFromFile(string columnName, string fileName)
        {
            this["FILENAME"].Value = Path.GetFileName(fileName);
            this["TYPE"].Value = Path.GetExtension(fileName).TrimStart('.').ToUpper();
            this["DATETIME"].Value = File.GetLastWriteTime(fileName).ToString("yyyy-MM-dd");
            this["DATA"].Value = System.IO.File.ReadAllBytes(fileName);
        }

        public override void OpenFile(string columnName)
        {
            // With no file loaded, there is nothing to open.
            if (this["DATA"].IsNull)
            {
                return;
            }
            try
            {
                string fileName = "temp_" + this["FILENAME"].AsString;
                System.IO.File.WriteAllBytes(fileName, (byte[])this["DATA"].Value);
                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception exception)
            {
                Controller.Error("Nie udało się otworzyć załącznika (" + exception.GetBaseException().Message + ").");
            }
        }
    }
}
