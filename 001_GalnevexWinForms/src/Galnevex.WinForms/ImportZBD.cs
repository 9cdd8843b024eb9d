/*
 * Imports an older database file into the current database within one transaction. The file, minus
 * its first 258 bytes, is written to database.mdb and opened through the ODBC Access driver. It is
 * then classified by which tables it contains, and its _SETTING table is kept in memory for
 * ReadSetting. Subclasses override the parameterless Copy and call the table-copy helper once per
 * table, with virtual hooks around each table and each row. FormProgress shows per-row progress
 * and takes cancel requests; a cancel or any exception rolls the transaction back.
 */
using Galnevex.Library.Data;
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    public enum ZBD
    {
        BudzetDomowy,
        Rachunek,
        Faktura,
        KsiegaRyczalt,
        KadryPlace,
        TerminarzKontaktowy
    };

    public class ImportZBD
    {
        /// <summary>
        /// Connection to the extracted MDB file; it stays null until Connect runs.
        /// </summary>
        private DataBaseOdbc odbc;
        private DataTable configuration;
        private FormProgress formProgress;
        private ZBD zbd;

        /// <summary>
        /// Everything from byte offset 258 onward becomes the MDB file, replacing any existing one.
        /// </summary>
        private void ConvertZBD2MDB(String fileName)
        {
            using (FileStream fileStreamDest = new FileStream(this.MDBFileName, FileMode.Create))
            {
                using (FileStream fileStreamSource = new FileStream(fileName, FileMode.Open))
                {
                    fileStreamSource.Position = 258;
                    fileStreamSource.CopyTo(fileStreamDest);
                    fileStreamSource.Close();
                }

                fileStreamDest.Close();
            }
        }

        private String MDBFileName
        {
            get
            {
                // A relative path, so the file lands in the process's current working directory.
                return "database.mdb";
            }
        }

        private void Connect()
        {
            this.odbc = new DataBaseOdbc("Driver={Microsoft Access Driver (*.mdb)};DBQ=" + this.MDBFileName + ";UID=;PWD=;");
            // Tables present decide the type. NAGLOWEK without INWENTARYZACJA_NAGLOWEK gives
            // Rachunek, both give Faktura, and otherwise KSIEGA gives KsiegaRyczalt. If none
            // match, zbd keeps its default, BudzetDomowy, the first enum value.
            if (this.TableExists("NAGLOWEK") && (!this.TableExists("INWENTARYZACJA_NAGLOWEK")))
                this.zbd = ZBD.Rachunek;
            else
            if (this.TableExists("NAGLOWEK") && (this.TableExists("INWENTARYZACJA_NAGLOWEK")))
                this.zbd = ZBD.Faktura;
            else
            if (this.TableExists("KSIEGA"))
                this.zbd = ZBD.KsiegaRyczalt;

            this.configuration = this.odbc.Select("*", "_SETTING");
        }


        protected virtual void BeforeTableCopy(String tableNameSource, String tableNameDest)
        {

        }

        protected virtual void AfterTableCopy(String tableNameSource, String tableNameDest)
        {

        }

        protected virtual void BeforeRowCopy(String tableNameSource, DataRow dataRowSource, String tableNameDest, DataRow dataRowDest)
        {


        }

        protected virtual void AfterRowCopy(String tableNameSource, DataRow dataRowSource, String tableNameDest, DataRow dataRowDest)
        {

        }

        /// <summary>
        /// Tests by selecting from the table; any exception counts as a missing table.
        /// </summary>
        protected Boolean TableExists(String tableName)
        {
            try
            {
                this.odbc.TopSelect("*", tableName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected String ReadSetting(String section, String key)
        {
            // Keys are stored as section.key, and single quotes are doubled for the DataTable
            // filter. For example, section A and key B'C give PATH = 'A.B''C'. A missing key
            // returns an empty string.
            String path = (section + "." + key).Replace("'", "''");
            DataRow[] rows = this.configuration.Select("PATH = '" + path + "'");
            if (rows.Length > 0)
                return rows[0]["VAL"].ToString();

            return "";
        }

        /// <summary>
        /// fieldsList holds entries separated by semicolons, each either one column name or
        /// source,dest. For example, NR,NUMER;DATA copies NR into NUMER and DATA into DATA. Columns
        /// missing from the source are skipped, and with delete set the destination table is
        /// emptied first.
        /// </summary>
        protected void Copy(String tableNameSource, String tableNameDest, String fieldsList, Boolean delete = true)
        {
            // A cancel before starting skips the table entirely, including both table hooks.
            if (this.formProgress.Canceled)
                return;

            this.BeforeTableCopy(tableNameSource, tableNameDest);

            if (delete)
                DataBase.Delete(tableNameDest, "");

            String[] fields = fieldsList.Split(new char[] { ';' });

            DataTable dataTableSource = this.odbc.Select("*", tableNameSource);
            DataTable dataTableDest = DataBase.Select("*", tableNameDest);

            int index = 0;
            foreach (DataRow dataRowSource in dataTableSource.Rows)
            {
                DataRow dataRowDest = dataTableDest.NewRow();
                foreach (String field in fields)
                {
                    String[] items = field.Split(new char[] { ',' });
                    String nameSource;
                    String nameDest;
                    if (items.Length == 2)
                    {
                        nameSource = items[0].Trim();
                        nameDest = items[1].Trim();
                    }
                    else
                    {
                        nameSource = items[0].Trim();
                        nameDest = items[0].Trim();
                    }

                    if (dataTableSource.Columns[nameSource] != null)
                    {
                        // Date columns are written as date strings and boolean columns go through
                        // ToBool; all other columns are copied as they are.
                        if (dataTableSource.Columns[nameSource].DataType == typeof(DateTime))
                            dataRowDest[nameDest] = dataRowSource[nameSource].ToDateString();
                        else
                        if (dataTableSource.Columns[nameSource].DataType == typeof(bool))
                            dataRowDest[nameDest] = dataRowSource[nameSource].ToBool();
                        else
                            dataRowDest[nameDest] = dataRowSource[nameSource];
                    }
                }

                this.BeforeRowCopy(tableNameSource, dataRowSource, tableNameDest, dataRowDest);

                // Each row is added and posted on its own, after BeforeRowCopy has had a chance to
                // change it.
                dataTableDest.Rows.Add(dataRowDest);
                DataBase.Post(dataRowDest);
                this.AfterRowCopy(tableNameSource, dataRowSource, tableNameDest, dataRowDest);

                index++;
                this.formProgress.SetProgress(index, dataTableSource.Rows.Count, "Kopiowanie danych do tabeli " + tableNameDest);
                // A cancel stops after the current row and skips AfterTableCopy.
                if (this.formProgress.Canceled)
                    return;
            }

            this.AfterTableCopy(tableNameSource, tableNameDest);
        }

        private void Close()
        {
            this.odbc.Close();
        }

        /// <summary>
        /// Overridden for each file type to do the actual table copies; the base version copies
        /// nothing.
        /// </summary>
        protected virtual void Copy()
        {

        }

        public ZBD ZBD { get { return this.zbd; } }

        public ImportStatus Import(String fileName)
        {
            ImportStatus result = ImportStatus.Imported;
            this.formProgress = new FormProgress();

            // The work runs inside FormProgress.Start; result is set by the callback and returned
            // afterwards.
            this.formProgress.Start(() =>
            {
                try
                {
                    DataBase.BeginTransaction();

                    this.ConvertZBD2MDB(fileName);
                    this.Connect();
                    this.Copy();

                    // On cancel, the MDB connection is closed and the transaction rolled back
                    // before anything is committed.
                    if (this.formProgress.Canceled)
                    {
                        Close();
                        DataBase.Rollback();
                        result = ImportStatus.Canceled;
                        return;
                    }
                    // Settings are posted before the connection is closed and the transaction
                    // committed.
                    Settings.Post();

                    Close();

                    DataBase.Commit();
                }
                catch (Exception)
                {
                    // odbc can still be null if the failure happened before Connect.
                    if (this.odbc != null)
                        Close();
                    DataBase.Rollback();
                    result = ImportStatus.Error;
                }
            });
            return result;
        }
    }
}
