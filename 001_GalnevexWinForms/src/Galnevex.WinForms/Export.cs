/*
 * Exports the program database either to a local file, in a format chosen by the extension, or as
 * a zipped upload to the remote server. ExportFromDialog asks for a path and passes it to
 * ExportToFile, which closes the shared DataBase, writes the copy and reopens it. GetAutoFileName
 * supplies a default .zbd path. ExportToRemote does not read the database; it hashes and zips an
 * existing file and sends it with a PUT. Both export methods catch exceptions and report
 * ExportStatus.Error.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Wszelkie metody obsługujące eksport danych paragonów i faktur
    /// </summary>
    public class Export
    {
        /// <summary>
        /// Eksport bazy danych programu na serwer zdalny (wymagana aktywna licencja).
        /// </summary>
        /// <param name="fileName">
        /// Ścieżka i nazwa pliku z archiwum.
        /// <para>Gdy nie jest podana, używana jest ścieżka domyślna.</para>
        /// </param>
        /// <returns>Status eksportu.</returns>
        public ExportStatus ExportToRemote(string fileName = "")
        {
            if (fileName == "")
            {
                fileName = GetAutoFileName();
            }

            try
            {
                // The file must already exist; FileMode.Open throws otherwise, and the catch turns
                // that into Error.
                FileStream fs = new FileStream(fileName, FileMode.Open);

                string hash;
                using (MD5 md5 = MD5.Create())
                {
                    // MD5 of the unzipped file as 32 lowercase hex chars with no dashes, sent with
                    // the upload so the server can check it.
                    hash = BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", string.Empty).ToLower();
                }

                MemoryStream ms = new MemoryStream();
                // leaveOpen is true so that disposing the archive writes the zip directory without
                // closing ms, which is still needed for the upload.
                using (ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(fileName));
                    using (Stream outputStream = entry.Open())
                    {
                        // Hashing has already read the stream to its end, so it must be rewound
                        // before copying, or the zip entry would be empty.
                        fs.Seek(0, SeekOrigin.Begin);
                        fs.CopyTo(outputStream);
                    }
                }
                fs.Close();

                // Rewinds the zip data so that Internet.Put sends it from the start.
                ms.Seek(0, SeekOrigin.Begin);

                // The uploaded name is the original file name plus ".zip", URL-escaped; the server
                // reply is parsed as JSON.
                JSONParser jp = new JSONParser(Utils.StreamToString(Internet.Put(Internet.Address + "earchive?action=upload&key=" + License.Code + "&filename=" + Uri.EscapeDataString(Path.GetFileName(fileName) + ".zip") + "&hash=" + hash, ms)));
                // Any Status other than 1, including a missing or non-numeric one, counts as
                // failure.
                if (Utils.ToInt(jp["Status"]) != 1)
                {
                    return ExportStatus.Error;
                }
            }
            catch (Exception)
            {
                return ExportStatus.Error;
            }

            return ExportStatus.Exported;
        }

        /// <summary>
        /// Eksport bazy danych programu do pliku.
        /// </summary>
        /// <param name="fileName">
        /// Ścieżka i nazwa pliku lub pusty łańcuch.
        /// <para>Gdy plik ma pustą nazwę, używana jest ścieżka domyślna.</para>
        /// <para>Rozszerzenie pliku dyktuje, w jaki sposób zostanie wyeksportowana baza:</para>
        /// <list type="bullet">
        /// <item><description>.zbd — plik bazy z nagłówkiem,</description></item>
        /// <item><description>.mdb — kopia pliku bazy,</description></item>
        /// <item><description>.db — SQLite (przez ImportExport.exe).</description></item>
        /// </list>
        /// </param>
        /// <returns>Status eksportu.</returns>
        public ExportStatus ExportToFile(string fileName = "")
        {
            if (fileName == "")
            {
                fileName = GetAutoFileName();
            }

            try
            {
                // Extension checks are case-sensitive, so "backup.ZBD" matches no branch and
                // returns Error.
                if (Path.GetExtension(fileName) == ".zbd")
                {
                    // Zamykamy bazę danych.
                    DataBase.Close();

                    // Tworzymy nagłówek z adnotacjami:
                    // [0 - 3] ZBD to sygnatura pliku
                    // [4 - 5] 2 bajty to wersja programu.
                    // [6 - 7] dwa pierwsze znaki podtytułu programu.
                    byte[] bytes = new byte[258];
                    byte[] database;
                    // The version number is cut to 16 bits and written in BitConverter's machine
                    // byte order.
                    byte[] version = BitConverter.GetBytes((ushort) Utils.ToInt(Utils.Version));

                    // The Microsoft Access DAO engine is copied through ConnectionConfig.exe into
                    // temp.mdb in the working directory; any other engine has its file read
                    // directly.
                    if (DataBase.DataBaseEngine == Library.Data.DataBaseEngine.MicrosoftAccessDAO)
                    {
                        string tempFile = "temp.mdb";
                        // A leftover temp.mdb is deleted first so that an old copy is never packed
                        // if the tool writes nothing.
                        if (File.Exists(tempFile))
                        {
                            File.Delete(tempFile);
                        }

                        using (System.Diagnostics.Process process = System.Diagnostics.Process.Start("ConnectionConfig.exe", tempFile))
                            process.WaitForExit();

                        database = File.ReadAllBytes(tempFile);

                        File.Delete(tempFile);
                    } else
                    {
                        database = File.ReadAllBytes(DataBase.FileName);
                    }

                    // Only the first three signature bytes are set; byte 3 and bytes 8–257 stay
                    // zero as allocated, and the database bytes start at offset 258.
                    bytes[0] = 0x5A;
                    bytes[1] = 0x42;
                    bytes[2] = 0x44;

                    bytes[4] = version[0];
                    bytes[5] = version[1];
                    // Main.Subtitle needs at least two chars; a shorter one throws and ends in
                    // Error.
                    bytes[6] = (byte) Main.Subtitle.Substring(0, 1)[0];
                    bytes[7] = (byte) Main.Subtitle.Substring(1, 1)[0];

                    string directory = Path.GetDirectoryName(fileName);
                    // Path.GetDirectoryName returns "" for a bare file name, which means the
                    // current directory, so nothing needs to be created.
                    if (directory != "" && !Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    // FileMode.Create overwrites an existing file of the same name.
                    FileStream fs = new FileStream(fileName, FileMode.Create);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Write(database, 0, database.Length);
                    fs.Close();

                    // Otwieramy bazę danych.
                    DataBase.Open(DataBase.FileName);
                }
                else if (Path.GetExtension(fileName) == ".mbd" || Path.GetExtension(fileName) == ".mdb")
                {
                    // Zamykamy bazę danych.
                    DataBase.Close();

                    // Copies the closed database file, overwriting the target.
                    File.Copy(DataBase.FileName, fileName, true);

                    // Otwieramy bazę danych.
                    DataBase.Open(DataBase.FileName);
                }
                else if (Path.GetExtension(fileName) == ".db")
                {
                    // Zamykamy bazę danych.
                    DataBase.Close();

                    // Source, target and subtitle are each quoted so that paths with spaces reach
                    // ImportExport.exe as single arguments.
                    using (System.Diagnostics.Process process = System.Diagnostics.Process.Start("ImportExport.exe", "\"" + DataBase.FileName + "\" \"" + fileName + "\" \"" + Main.Subtitle + "\""))
                    {
                        process.WaitForExit();

                        // Otwieramy bazę danych.
                        DataBase.Open(DataBase.FileName);

                        // The exit code is checked only after the database has been reopened, so
                        // it is open again whether the conversion succeeded or not.
                        if (process.ExitCode != 0)
                        {
                            return ExportStatus.Error;
                        }
                    }
                } 
                else
                {
                    // Unknown extensions return before the database is closed, so nothing needs
                    // reopening.
                    return ExportStatus.Error;
                }
            }
            catch (Exception)
            {
                // Reopens the database only if the failure happened while it was closed.
                if (!DataBase.Active)
                {
                    DataBase.Open(DataBase.FileName);
                }

                return ExportStatus.Error;
            }

            return ExportStatus.Exported;
        }

        /// <summary>
        /// Zwraca domyślną nazwę pliku bieżącego archiwum.
        /// </summary>
        /// <returns>Zwraca nazwę pliku archiwum.</returns>
        public string GetAutoFileName()
        {
            // The extension is added after Utils.ToFileName, so the name always ends in .zbd and
            // ExportToFile takes the header branch. The current time in the name makes each call
            // produce a new name.
            return Path.Combine(Settings.ReadString("Program", "BackupDirectory"), Utils.ToFileName(Main.Subtitle + " kopia danych dla " + Settings.ReadString("DaneFirmy", "Nazwa") + " z dnia " + Utils.ToDateTimeString(DateTime.Now)) + ".zbd");
        }

        /// <summary>
        /// Eksport bazy danych programu za pomocą okna dialogowego.
        /// </summary>
        public void ExportFromDialog()
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|Microsoft Database Engine (*.mdb)|*.mdb|SQLite (*.db)|*.db";
            sfd.Title = "Eksport bazy danych";
            sfd.ShowDialog();

            // FileName stays empty when the dialog is cancelled, so nothing is exported and no
            // message is shown.
            if (sfd.FileName.Length > 0)
            {
                switch (ExportToFile(sfd.FileName))
                {
                    case ExportStatus.Exported:
                        FormMessageBox.Information("Baza danych została wyeksportowana.");
                        break;
                    case ExportStatus.Error:
                        FormMessageBox.Error("Wystąpił błąd podczas eksportu bazy danych.");
                        break;
                }
            }
        }
    }
}
