/*
 * Copies the application's database to or from a file the user picks in a save or open dialog.
 * Export works only with the SQLite driver. It refuses when the target drive has less free space
 * than the database file, and otherwise copies the file over the chosen path. Import reads the
 * first 64 bytes of the chosen file. A ZBD marker sends the file to an ImportZBD subclass, found
 * by reflection in the entry assembly. A SQLite header overwrites the current database file and
 * ends the process. Both methods turn any exception into an Error status and a dismissed dialog
 * into Canceled.
 */
using Galnevex.Library.Data;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    public class ExportImport
    {
        public ExportStatus Export()
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|Wszystkie pliki (*.*)|*.*";
                saveFileDialog.Title = "Eksport bazy danych";
                saveFileDialog.ShowDialog();
                // An empty FileName means the dialog was dismissed; the ShowDialog result itself
                // is not checked.
                if (saveFileDialog.FileName.Length > 0)
                {
                    // With any driver other than DataBaseSQLite nothing is copied, and the method
                    // falls through to Canceled.
                    if (DataBase.DataBaseDriver is DataBaseSQLite)
                    {
                        DataBaseSQLite dataBaseSQLite = DataBase.DataBaseDriver as DataBaseSQLite;
                        foreach (DriveInfo drive in DriveInfo.GetDrives())
                        {
                            // A drive is matched by comparing the first character of its name with
                            // the first character of the chosen path, so C:\x.zbd is checked
                            // against drive C:\. A path that does not start with a drive letter
                            // matches no drive, and the space check is skipped.
                            if ((drive.Name.Substring(0, 1).ToUpper() == saveFileDialog.FileName.Substring(0, 1).ToUpper()) && (drive.AvailableFreeSpace < new FileInfo(dataBaseSQLite.FileName).Length))
                            {
                                return ExportStatus.DiskFull;
                            }
                        }
                        // An existing file at the target path is overwritten.
                        File.Copy(dataBaseSQLite.FileName, saveFileDialog.FileName, true);

                        return ExportStatus.Exported;
                    }

                }
            }
            catch(Exception)
            {
                return ExportStatus.Error;
            }
            return ExportStatus.Canceled;
        }

        public ImportStatus Import()
        {
            
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|Wszystkie pliki (*.*)|*.*";
                openFileDialog.Title = "Import bazy danych";
                openFileDialog.ShowDialog();
                if (openFileDialog.FileName.Length > 0)
                {
                    // Only the first 64 bytes are read to detect the format.
                    Byte[] headerFile = new Byte[64];
                    FileStream fileStream = new FileStream(openFileDialog.FileName, FileMode.Open);
                    fileStream.Read(headerFile, 0, headerFile.Length);
                    fileStream.Close();

                    String header = Encoding.ASCII.GetString(headerFile);
                    if (header.IndexOf("ZBD") >= 0)
                    {
                        // The Import type is looked up in the entry assembly. The listed suite
                        // programs keep it under a shared namespace, and any other assembly under
                        // its own name. For example, entry assembly Galnevex.Ksiega.WinForms gives
                        // the lookup string Galnevex.PakietPrzedsiebiorcy.WinForms.Import,
                        // Galnevex.Ksiega.WinForms.
                        String assemblyName = Assembly.GetEntryAssembly().GetName().Name;

                        String nameSpace = assemblyName;
                        if (assemblyName == "Galnevex.Faktura.WinForms")
                            nameSpace = "Galnevex.PakietPrzedsiebiorcy.WinForms";
                        else
                        if (assemblyName == "Galnevex.SprzedazMagazyn.WinForms")
                            nameSpace = "Galnevex.PakietPrzedsiebiorcy.WinForms";
                        else
                        if (assemblyName == "Galnevex.Rachunek.WinForms")
                            nameSpace = "Galnevex.PakietPrzedsiebiorcy.WinForms";
                        else
                        if (assemblyName == "Galnevex.Ksiega.WinForms")
                            nameSpace = "Galnevex.PakietPrzedsiebiorcy.WinForms";
                        else
                        if (assemblyName == "Galnevex.Ryczalt.WinForms")
                            nameSpace = "Galnevex.PakietPrzedsiebiorcy.WinForms";
                        else
                        if (assemblyName == "Galnevex.MalaKsiegowosc.WinForms")
                            nameSpace = "Galnevex.PakietPrzedsiebiorcy.WinForms";
                        else
                        if (assemblyName == "Galnevex.KadryPlace.WinForms")
                            nameSpace = "Galnevex.PakietPrzedsiebiorcy.WinForms";

                        Type type = Type.GetType(nameSpace + ".Import" + ", " + assemblyName);
                        // If the type cannot be found, execution falls through and the import is
                        // reported as Canceled.
                        if (type != null)
                        {
                            // The type needs a public parameterless constructor and must derive
                            // from ImportZBD; its own Import status is returned unchanged.
                            return (type.GetConstructor(Type.EmptyTypes).Invoke(null) as ImportZBD).Import(openFileDialog.FileName);
                        }
                    }
                    else
                    if (header.IndexOf("SQLite format 3") >= 0)
                    {
                        // The running database is closed before its file is overwritten. The
                        // process then exits, so the new file is opened only on the next start.
                        DataBaseSQLite dataBaseSQLite = DataBase.DataBaseDriver as DataBaseSQLite;
                        dataBaseSQLite.Close();
                        File.Copy(openFileDialog.FileName, dataBaseSQLite.FileName, true);
                        FormMessageBox.Information("Import bazy danych zakończony został powodzeniem. Aby zastosować nową bazę danych należy ponownie uruchomić program.");
                        System.Environment.Exit(0);
                    }

                }
            }
            catch (Exception)
            {
                return ImportStatus.Error;
            }
            // Also reached when the header matches neither format.
            return ImportStatus.Canceled;
        }
    }

}
