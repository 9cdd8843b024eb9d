using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Przywracanie bazy danych programu z kopii utworzonych przez Export
    /// </summary>
    public class Import
    {
        /// <summary>
        /// Import bazy danych programu z pliku.
        /// </summary>
        /// <param name="fileName">
        /// Ścieżka i nazwa pliku kopii.
        /// <para>Rozszerzenie pliku dyktuje, w jaki sposób zostanie zaimportowana baza:</para>
        /// <list type="bullet">
        /// <item><description>.zbd — plik bazy z nagłówkiem (258 bajtów) tego programu,</description></item>
        /// <item><description>.mdb, .db — kopia pliku bazy.</description></item>
        /// </list>
        /// </param>
        /// <returns>Status importu.</returns>
        public ImportStatus ImportFromFile(string fileName)
        {
            try
            {
                byte[] database = File.ReadAllBytes(fileName);
                int header = 0;
                if (Path.GetExtension(fileName) == ".zbd")
                {
                    // Nagłówek: [0 - 2] sygnatura ZBD, [6 - 7] dwa pierwsze znaki podtytułu programu.
                    header = 258;
                    if (database.Length < header || Encoding.ASCII.GetString(database, 0, 3) != "ZBD" || database[6] != (byte) Main.Subtitle[0] || database[7] != (byte) Main.Subtitle[1])
                    {
                        return ImportStatus.Error;
                    }
                }

                // Kopia musi zawierać bazę tego samego rodzaju; stare kopie w formacie Access przenosi ImportZBD (ExportImport.Import).
                if (DataBase.DataBaseEngine == DataBaseEngine.SQLite && Encoding.ASCII.GetString(database, header, 15) != "SQLite format 3")
                {
                    return ImportStatus.Error;
                }

                // Zamykamy bazę danych, zastępujemy jej plik i otwieramy ją ponownie.
                byte[] previous = File.ReadAllBytes(DataBase.FileName);
                DataBase.Close();
                using (FileStream fs = new FileStream(DataBase.FileName, FileMode.Create))
                {
                    fs.Write(database, header, database.Length - header);
                }
                DataBase.Open(DataBase.FileName);

                // Plik SQLite, który nie jest bazą programu (bez tabeli _SETTING): przywracamy poprzednią bazę.
                try
                {
                    DataBase.SimpleSelect("COUNT(*)", "_SETTING");
                }
                catch (Exception)
                {
                    DataBase.Close();
                    File.WriteAllBytes(DataBase.FileName, previous);
                    throw;
                }
            }
            catch (Exception)
            {
                if (!DataBase.Active)
                {
                    DataBase.Open(DataBase.FileName);
                }

                return ImportStatus.Error;
            }

            return ImportStatus.Imported;
        }

        /// <summary>
        /// Import bazy danych programu z kopii w archiwum internetowym licencji (archiwum zip z plikiem .zbd, zob. Export.ExportToRemote).
        /// </summary>
        /// <param name="fileName">Nazwa pliku kopii w archiwum.</param>
        /// <returns>Status importu.</returns>
        public ImportStatus ImportFromRemote(string fileName)
        {
            string localFileName;
            try
            {
                using (ZipArchive archive = new ZipArchive(Internet.Get(Internet.Address + "earchive/" + Uri.EscapeDataString(License.Code) + "/" + Uri.EscapeDataString(fileName))))
                {
                    localFileName = Path.Combine(Path.GetTempPath(), archive.Entries[0].Name);
                    using (Stream inputStream = archive.Entries[0].Open())
                    using (FileStream fs = new FileStream(localFileName, FileMode.Create))
                    {
                        inputStream.CopyTo(fs);
                    }
                }
            }
            catch (Exception)
            {
                return ImportStatus.Error;
            }

            ImportStatus importStatus = ImportFromFile(localFileName);
            File.Delete(localFileName);
            return importStatus;
        }
    }
}
