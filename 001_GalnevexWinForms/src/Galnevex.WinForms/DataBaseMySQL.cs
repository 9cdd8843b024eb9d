/*
 * Implements the application's database driver over a single MySQL connection, turning the
 * program's generic SQL dialect into MySQL syntax before every command or query. Open creates the
 * connection and starts a one-minute window timer that pings the server. CheckConnection reopens
 * the connection whenever a call finds it closed. Nested BeginTransaction/Commit/Rollback calls
 * share one MySqlTransaction through a depth counter, and every command is bound to it. Select,
 * Insert, Update and Post move rows between MySQL tables and DataTables, and CreateDataSet builds
 * the shared DataSet of table schemas that Insert(string) relies on.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.Common;
using System.IO;
using System.Threading;

using Galnevex.Library.Data;

using System.Windows;

using MySql.Data.MySqlClient;
using System.IO.Compression;


using System.Net.NetworkInformation;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;

namespace Galnevex.WinForms
{
	public class DataBaseMySQL : DataBaseDriver
	{
		/// <summary>
		/// Kept so that CheckConnection can rebuild the connection with the same settings after it
		/// drops.
		/// </summary>
		private string connectionString;
		private MySqlConnection connection;
		private MySqlTransaction transaction;
		/// <summary>
		/// Nesting depth of BeginTransaction calls; only the outermost begin and the matching last
		/// Commit or Rollback touch the real transaction.
		/// </summary>
		private int transactionCount;
		private System.Windows.Forms.Timer pinger;

		/// <summary>
		/// Flag set by Wait and cleared by Finish around Select and SimpleSelect; it is a plain
		/// bool, not a thread lock.
		/// </summary>
		private bool locked = false;
		private DateTime timeException;

		public override void Open(string connectionString)
		{
			// The string is stored before the early return, so a second Open with a different
			// string changes what a later reconnect uses but not the live connection.
			this.connectionString = connectionString;
			if (connection != null) return;

			base.Open(connectionString);

			connection = new MySqlConnection(connectionString + ";Connection Timeout=30; DefaultCommandTimeout=60; Allow User Variables=True;");
			connection.Open();
			// The lock-wait limit is a session setting, so it must be applied again on every new
			// connection, as CheckConnection also does.
			Command("SET innodb_lock_wait_timeout = 3");
			transaction = null;
			transactionCount = 0;

			// Ping w wątku okna, jak pozostałe polecenia, a nie równocześnie z nimi na tym samym połączeniu
			pinger = new System.Windows.Forms.Timer();
			// 60000 ms, so the server sees a query at least once a minute even when the user is
			// idle.
			pinger.Interval = 60000;
			pinger.Tick += new EventHandler(PingerElapsed);
			pinger.Start();

			this.timeException = DateTime.Now;
		}

		private void CheckConnection()
		{
			// Any state other than Open, including Broken or Closed, discards the old object and
			// opens a fresh one with the stored connection string.
			if (connection == null || connection.State != ConnectionState.Open)
			{
				if (connection != null) connection.Dispose();
				connection = new MySqlConnection(connectionString + ";Connection Timeout=30; DefaultCommandTimeout=60; Allow User Variables=True;");
				connection.Open();
				Command("SET innodb_lock_wait_timeout = 3");
			}
		}

		private void PingerElapsed(object sender, EventArgs e)
		{
			// Goes through Select, so the ping also triggers CheckConnection and reconnects a
			// dropped link.
			Select("SELECT 1");
		}

		public override void CreateDataSet()
		{
			ClearDataSet();

			// Lists every table and view of the current schema.
			DataTable t = DataBase.Select("*", "INFORMATION_SCHEMA.TABLES", "TABLE_SCHEMA = DATABASE()", "", "", 0, 0);
			if (t.Rows.Count == 0)
			{
				// Nowa, pusta baza: tabele programu z Library.sql i schema.sql obok programu (jak szablon bazy SQLite);
				// kroki reorganizacji wykonuje potem Main.Connect
				string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				Command(File.ReadAllText(Path.Combine(folder, "Library.sql")) + "\n" + File.ReadAllText(Path.Combine(folder, "schema.sql")));
				t = DataBase.Select("*", "INFORMATION_SCHEMA.TABLES", "TABLE_SCHEMA = DATABASE()", "", "", 0, 0);
			}
			foreach (DataRow r in t.Rows)
			{
				// Views and performance_schema entries are skipped; only base tables become
				// DataTables.
				if (r["TABLE_TYPE"].ToString() == "BASE TABLE" && r["TABLE_SCHEMA"].ToString() != "performance_schema")
				{
					string tableName = r["TABLE_NAME"].ToString();
					// Each table is read through the identity condition for id 0, and the
					// resulting DataTable, with its columns, becomes the dataset's template for
					// that table.
					DataTable dataTable = Select("*", tableName, DataFunctions.WhereIdentity(tableName, 0), "", "", 0, 0);
					SetAutoIncrement(dataTable);
					dataSet.Tables.Add(dataTable);
				}
			}
		}

		private void SetAutoIncrement(DataTable dataTable)
		{
			if (dataTable.Columns.Count == 0) return;
			// Asks INFORMATION_SCHEMA whether the first column only is marked auto_increment;
			// single quotes in names are doubled so the literal stays valid, e.g. O'Brien becomes
			// O''Brien.
			int count = Utils.ToInt(SimpleSelect("COUNT(*)", "INFORMATION_SCHEMA.COLUMNS", "TABLE_SCHEMA = DATABASE() AND TABLE_NAME = '" + dataTable.TableName.Replace("'", "''") + "' AND COLUMN_NAME = '" + dataTable.Columns[0].ColumnName.Replace("'", "''") + "' AND EXTRA LIKE '%auto_increment%'"));
			if (count > 0)
			{
				// Tymczasowe identyfikatory nowych wierszy są ujemne, więc nie powtarzają identyfikatorów z bazy
				// (krok przed początkiem, bo Load już włączył AutoIncrement od największego identyfikatora)
				dataTable.Columns[0].AutoIncrementStep = -1;
				dataTable.Columns[0].AutoIncrementSeed = -1;
				dataTable.Columns[0].AutoIncrement = true;
				// Read-only so callers cannot assign the key; Insert and Post lift this briefly
				// when they write the server-assigned id back.
				dataTable.Columns[0].ReadOnly = true;
			}
		}

		public override void Close()
		{
			base.Close();

			pinger.Stop();
			if (connection == null) return;

			// An open outermost transaction is committed, not rolled back, when the driver closes.
			if (transactionCount > 0 && transaction != null)
			{
				transaction.Commit();
			}

			if (transaction != null)
			{
				transaction.Dispose();
				transaction = null;
				transactionCount = 0;
			}

			connection.Close();
			connection.Dispose();
			connection = null;
		}

		public override bool IsActive()
		{
			return connection != null && connection.State == ConnectionState.Open;
		}

		private void Wait()
		{
			int loop = 0;
			while (locked && loop++ < 200) Thread.Sleep(10);
			locked = true;
		}

		private void Finish()
		{
			locked = false;
		}

		private void Report(DateTime start, string message)
		{
		}

		public override void BeginTransaction()
		{
			// Only the first, outermost call starts a real transaction and blocks system sleep;
			// inner calls just deepen the count.
			if (transactionCount == 0)
			{
				DateTime start = DateTime.Now;
				PowerManager.BlockSleep();
				transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
				Report(start, "**** BEGIN TRANSACTION ****");
			}
			transactionCount++;
		}

		public override void Commit()
		{
			// Extra Commit calls with no open transaction are ignored instead of going negative.
			if (transactionCount <= 0) return;

			transactionCount--;
			// Commits only when the depth returns to zero; an inner Commit is just a decrement,
			// and sleep is unblocked to pair with BeginTransaction.
			if (transactionCount == 0 && transaction != null)
			{
				DateTime start = DateTime.Now;
				transaction.Commit();
				transaction.Dispose();
				transaction = null;
				PowerManager.UnblockSleep();
				Report(start, "**** COMMIT ****");
			}
		}

		public override void Rollback()
		{
			// An inner Rollback only decrements the depth; the work is undone only when the
			// outermost level rolls back, and an outer Commit would still commit it.
			if (transactionCount <= 0) return;

			transactionCount--;
			if (transactionCount == 0 && transaction != null)
			{
				DateTime start = DateTime.Now;
				transaction.Rollback();
				transaction.Dispose();
				transaction = null;

				PowerManager.UnblockSleep();
				Report(start, "**** ROLLBACK ****");
			}
		}

		public override bool IsTransaction()
		{
			return transactionCount > 0;
		}

		public override void Command(string sql)
		{
			DateTime start = DateTime.Now;

			CheckConnection();
			sql = Translate(sql);
			// Passing the current transaction, possibly null, makes the command join any open
			// outer transaction.
			using (MySqlCommand command = new MySqlCommand(sql, connection, transaction))
			{

				Report(start, command.CommandText);
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Exception)
				{
					Report(start, "**** LOCKED EXCEPTION ****");
					// The exception is rethrown unchanged, so callers see the original MySQL
					// error.
					throw;
				}
			}
		}

		private string Translate(string query)
		{
			// Rewrites the program's generic functions textually, e.g. IIF(a, b, c) becomes IF(a,
			// b, c) and DATEDIFF('d', x, y) becomes DATEDIFF(x, y).
			query = query.Replace("DATEDIFF('d', ", "DATEDIFF(");
			query = query.Replace("IIF(", "IF(");
			// Adds parentheses only to a bare NOW; the lookahead leaves NOW() untouched, so it
			// never becomes NOW()().
			query = Regex.Replace(query, @"\bNOW\b(?!\()", "NOW()");

			query = query.Replace("CBOOL(", "(");
			query = query.Replace("DATEVALUE(", "DATE(");
			query = query.Replace("CCUR(", "(");

			query = query.Replace("date('now')", "CURDATE()");
			// strftime('%Y', d) becomes DATE_FORMAT(d, '%Y'); the pattern does not match when the
			// second argument contains parentheses.
			query = Regex.Replace(query, @"strftime\('([^']*)', ([^()]*)\)", "DATE_FORMAT($2, '$1')");
			// TOTAL(x) becomes IFNULL(SUM(x), 0), so an empty group yields 0 rather than NULL.
			query = Regex.Replace(query, @"\bTOTAL\(([^()]*)\)", "IFNULL(SUM($1), 0)");

			// Type names are rewritten only in DDL statements, so the same words in data or other
			// queries are left alone.
			if(query.IndexOf("CREATE TABLE ") >= 0 || query.IndexOf("ALTER TABLE ") >= 0)
			{
				query = query.Replace(" YESNO", " BOOLEAN");
				query = query.Replace(" AUTOINCREMENT", " INT AUTO_INCREMENT");
				query = query.Replace(" CURRENCY", " DECIMAL(18,9)");
				query = query.Replace(" MEMO", " MEDIUMTEXT");
				query = query.Replace(" BLOB", " MEDIUMBLOB");
				// Must run before the plain INTEGER rule, which would otherwise turn the text into
				// BIGINT NOT NULL UNIQUE and this key rule would never match.
				query = query.Replace(" INTEGER NOT NULL UNIQUE", " BIGINT NOT NULL AUTO_INCREMENT UNIQUE");
				query = query.Replace(" INTEGER", " BIGINT");
				query = query.Replace(" NUMERIC", " DECIMAL(18,9)");
			}

			// Turns a year-month number into text with a dash at position 5, e.g. 202401 becomes
			// 2024-01; it applies only when both Format( appears after the start of the query and
			// the mask ',####-##' appears.
			if(query.IndexOf("Format(") > 0 && query.IndexOf(",'####-##')") > 0)
			{
				query = query.Replace("Format(", "INSERT(CAST((");
				query = query.Replace(",'####-##')", ") AS CHAR), 5, 0, '-')");
			}
			return query;
		}

		public override DataTable Select(string query)
		{
			CheckConnection();
			Wait();
			query = Translate(query);
			try
			{
				using (MySqlCommand command = new MySqlCommand(query, connection, transaction))
				{ 
				Report(DateTime.Now, command.CommandText);
				DataTable dataTable = new DataTable();
					using (MySqlDataReader dataReader = command.ExecuteReader())
					{
						dataTable.Load(dataReader);
						// The table name is parsed back from the SQL so callers and Post can
						// address the source table.
						dataTable.TableName = DataFunctions.TableName(query);
						dataReader.Close();

						Finish();

						if (string.Equals(dataTable.TableName, "_SETTING", StringComparison.OrdinalIgnoreCase))
							SetAutoIncrement(dataTable);

						return dataTable;
					}
				}
			}
			finally
			{
				Finish();
			}
		}

		public override DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0)
		{
			string sql = "";
			sql = sql + "SELECT ";
			sql = sql + fields + " FROM " + from;
			// Empty or null clauses are simply left out of the statement.
			if (where != null && where.Length > 0) sql = sql + " WHERE " + where;
			if (groupBy != null && groupBy.Length > 0) sql = sql + " GROUP BY " + groupBy;
			if (orderBy != null && orderBy.Length > 0) sql = sql + " ORDER BY " + orderBy;
			if (limit > 0)
			{
				// MySQL's two-argument form puts the offset first, e.g. limit 10 and offset 20
				// produce LIMIT 20, 10.
				if (offset == 0)
					sql += string.Format(" LIMIT {0}", limit);
				else
					sql += string.Format(" LIMIT {0}, {1}", offset, limit);
			}

			return Select(sql);
		}

		public override DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			// Asks for LIMIT 1, so only the first row in the given order is fetched; null means no
			// match.
			DataTable dataTable = Select(fields, from, where, orderBy, groupBy, 1);

			if (dataTable.Rows.Count > 0)
				return dataTable.Rows[0];

			return null;
		}

		public override object SimpleSelect(string field, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			CheckConnection();
			Wait();

			string sql = "";
			sql = sql + "SELECT " + field + " FROM " + from;
			if (!string.IsNullOrEmpty(where)) sql = sql + " WHERE " + where;
			if (!string.IsNullOrEmpty(groupBy)) sql = sql + " GROUP BY " + groupBy;
			if (!string.IsNullOrEmpty(orderBy)) sql = sql + " ORDER BY " + orderBy;
			// Always limited to one row; ExecuteScalar returns the first column of that row, or
			// null when nothing matches.
			sql += " LIMIT 1";

			sql = Translate(sql);
			try
			{
				using (MySqlCommand command = new MySqlCommand(sql, connection, transaction))
				{
					Report(DateTime.Now, command.CommandText);
					return command.ExecuteScalar();
				}
			}
			finally
			{
				Finish();
			}
		}

		public override void Delete(string tableName, string where = "")
		{
			// An empty condition deletes every row in the table.
			if (where.Length > 0)
			{
				Command("DELETE FROM " + tableName + " WHERE " + where);
			}
			else
			{
				Command("DELETE FROM " + tableName);
			}
		}

		public override DataRow Insert(DataTable dataTable, SetDataRowDelegate setDataRow = null)
		{
			using (MySqlCommand insert = new MySqlCommand())
			{
				CheckConnection();

				DateTime start = DateTime.Now;

				DataRow dataRow = dataTable.NewRow();
				DataColumnCollection dataColumns = dataTable.Columns;

				string columnNames = "";
				string values = "";
				string command = "";

				long myRowId = 0;

				insert.Connection = connection;
				insert.Transaction = transaction;

				int startColumn;
				// An auto-increment key is left out of the INSERT so MySQL assigns it.
				if (!dataRow.Table.Columns[0].AutoIncrement)
				{
					startColumn = 0;
				}
				else
				{
					startColumn = 1;
				}

				// The caller's delegate fills the new row before lengths are checked and values
				// are sent.
				if (setDataRow != null) setDataRow(dataRow);

				dataRow.BeginEdit();
				for (int l = 0; l < dataColumns.Count; l++)
				{
					int maxLength = dataRow.Table.Columns[l].MaxLength;
					string columnName = dataRow.Table.Columns[l].ColumnName;
					// Text longer than the column's MaxLength is shortened first, so the server
					// receives the same value the row keeps.
					if (maxLength > 0 && dataRow[columnName].ToString().Length > maxLength)
					{
						dataRow[columnName] = Utils.Substring(dataRow[columnName].ToString(), maxLength);
					}
				}
				dataRow.EndEdit();



				for (int i = startColumn; i < dataColumns.Count; i++)
				{
					if (values.Length > 0)
					{
						columnNames += ", ";
						values += ", ";
						command += ", ";
					}
					columnNames += dataColumns[i].ColumnName;
					if (i == 0 && !dataRow.Table.Columns[i].AutoIncrement)
					{
						// Colonna chiave non autoincrement (es. BLOB PK): valorizza con un ID temporaneo univoco
						myRowId = DataBase.GetId();

						// Inserisce come valore SQL valido
						values += myRowId.ToString();
						// This text copy of the statement only feeds Report; the server receives
						// the parameterized command.
						command += myRowId.ToString();
					}
					else
					{
						values += "?";
						// Long text columns are sent explicitly as LongText rather than letting
						// the connector infer a type.
						if (dataColumns[i].MaxLength > 255)
						{
							insert.Parameters.Add("@" + dataColumns[i].ColumnName, MySqlDbType.LongText).Value = dataRow[i];
						}
						else
						{
							// A null Boolean is sent as false, though the row itself keeps the
							// null.
							if (dataColumns[i].DataType.Name == "Boolean" && dataRow[i] == DBNull.Value)
							{
								insert.Parameters.AddWithValue("@" + dataColumns[i].ColumnName, false);
							}
							else
							{
								insert.Parameters.AddWithValue("@" + dataColumns[i].ColumnName, dataRow[i]);
							}
						}
						command += string.Format("'{0}'", dataRow[i]);
					}
				}

				insert.CommandText = "INSERT INTO " + dataTable.TableName + " (" + columnNames + ") VALUES (" + values + ")";
				command = "INSERT INTO " + dataTable.TableName + " (" + columnNames + ") VALUES (" + command + ")";

				insert.ExecuteNonQuery();
				dataTable.Rows.Add(dataRow);
				// The row is marked unchanged right after the INSERT, so a later Post treats it as
				// an existing row.
				dataRow.AcceptChanges();

				if (dataRow.Table.Columns[0].AutoIncrement)
				{
					// Reads the key MySQL just generated on this connection and writes it into the
					// row in place of the negative temporary id.
					DataTable identityTable = Select("SELECT @@IDENTITY");
					if (identityTable != null && identityTable.Rows.Count > 0 && identityTable.Columns.Count > 0)
					{
						myRowId = Utils.ToLong(identityTable.Rows[0][0]);
						dataRow.BeginEdit();
						dataRow.Table.Columns[0].ReadOnly = false;
						dataRow[0] = myRowId;
						dataRow.Table.Columns[0].ReadOnly = true;
					}
				}
				else
				{
					dataRow.BeginEdit();
					dataRow.Table.Columns[0].ReadOnly = false;
					// For a table without auto-increment the id from DataBase.GetId(), already
					// inserted literally, becomes the row key.
					dataRow[0] = myRowId;
					dataRow.Table.Columns[0].ReadOnly = true;
				}

				Report(start, command);

				return dataRow;
			}
		}

		public override DataRow Insert(string table, SetDataRowDelegate setDataRow = null)
		{
			// Uses the template table loaded by CreateDataSet, so CreateDataSet must run before
			// this overload.
			return Insert(DataSet.Tables[table], setDataRow);
		}

		public override DataRow Update(string table, long id)
		{
			DataRow dataRow = TopSelect("*", table, DataFunctions.WhereIdentity(table, id), "", "");
			if (dataRow != null)
				dataRow.BeginEdit();
			return dataRow;
		}

		public override void Post(DataRow dataRow)
		{
			// Garantisce che la connessione sia attiva
			CheckConnection();

			DateTime start = DateTime.Now;
			DataTable dataTable = dataRow.Table;
			bool settingTable = string.Equals(dataTable.TableName, "_SETTING", StringComparison.OrdinalIgnoreCase);
			// Only a new _SETTING row needs its server-generated key copied back after the insert.
			bool pendingSettingInsert = settingTable &&
				(dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached);

			if (pendingSettingInsert && !dataTable.Columns[0].AutoIncrement)
			{
				throw new InvalidOperationException("_SETTING.ID__SETTING must use AUTO_INCREMENT; temporary setting IDs cannot be persisted.");
			}

			DataColumnCollection dataColumns = dataRow.Table.Columns;
			int columnIndex;

			string columnNames = "";
			string parameters = "";
			string command = "";
			string valuesCommand = "";

			MySqlCommand update = new MySqlCommand();
			try
			{
				update.Connection = connection;
				update.Transaction = transaction;

				// New rows skip an auto-increment key; existing rows always skip column 0, so the
				// key is never in the SET list.
				if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached || dataTable.Rows.Count == 0)
				{
					if (!dataRow.Table.Columns[0].AutoIncrement)
					{
						columnIndex = 0;
					}
					else
					{
						columnIndex = 1;
					}
				}
				else
				{
					columnIndex = 1;
				}

				bool modified = false;
				for (int j = 0; j < dataColumns.Count; j++)
				{
					int maxLength = dataRow.Table.Columns[j].MaxLength;
					string columnName = dataRow.Table.Columns[j].ColumnName;
					if (maxLength > 0 && dataRow[columnName].ToString().Length > maxLength)
					{
						dataRow[columnName] = Utils.Substring(dataRow[columnName].ToString(), maxLength);
					}
				}
				dataRow.EndEdit();

				for (int i = columnIndex; i < dataColumns.Count; i++)
				{
					// For existing rows only columns whose value differs from the original are
					// sent; if none differ, nothing runs.
					if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached || !dataRow[i, DataRowVersion.Original].Equals(dataRow[i, DataRowVersion.Current]))
					{
						if (parameters.Length > 0)
						{
							columnNames += ", ";
							parameters += ", ";
							valuesCommand += ", ";
						}
						if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached || dataTable.Rows.Count == 0)
						{
							columnNames += dataColumns[i].ColumnName;
							parameters += "?";
							valuesCommand += "'" + dataRow[i].ToString() + "'";
						}
						else if (dataRow.RowState == DataRowState.Modified || dataTable.Rows.Count > 0)
						{
							parameters += dataColumns[i].ColumnName + " = ?";
							valuesCommand += dataColumns[i].ColumnName + " = '" + dataRow[i].ToString() + "'";
						}

						if (dataColumns[i].DataType.Name == "Boolean" && dataRow[i] == DBNull.Value)
						{
							// Unlike Insert, a null Boolean is replaced by false in the row
							// itself.
							dataRow[i] = false;
						}

						if (dataColumns[i].MaxLength > 255)
						{
							update.Parameters.Add("@" + dataColumns[i].ColumnName, MySqlDbType.LongText).Value = dataRow[i];
						}
						else if (dataColumns[i].DataType.Name == "Byte[]")
						{
							// Byte arrays go as Blob so binary data is not sent as text.
							update.Parameters.Add("@" + dataColumns[i].ColumnName, MySqlDbType.Blob).Value = dataRow[i];
						}
						else
						{
							if (dataColumns[i].DataType.Name == "String")
							{
								if (dataColumns[i].MaxLength > 0 && dataRow[i].ToString().Length > dataColumns[i].MaxLength)
								{
									dataRow[i] = dataRow[i].ToString().Substring(0, dataColumns[i].MaxLength);
								}
							}

							update.Parameters.AddWithValue("@" + dataColumns[i].ColumnName, dataRow[i]);
						}
						modified = true;
					}
				}

				if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached)
				{
					update.CommandText = "INSERT INTO " + dataTable.TableName + " (" + columnNames + ") VALUES (" + parameters + ")";
					command = "INSERT INTO " + dataTable.TableName + " (" + columnNames + ") VALUES (" + valuesCommand + ")";
				}
				else if (dataRow.RowState == DataRowState.Modified)
				{
					update.CommandText = "UPDATE " + dataTable.TableName + " SET " + parameters + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Utils.ToLong(dataRow[0]));
					command = "UPDATE " + dataTable.TableName + " SET " + valuesCommand + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Utils.ToLong(dataRow[0]));
				}
				else if (dataTable.Rows.Count == 0)
				{
					dataTable.Rows.Add(dataRow);
					update.CommandText = "INSERT INTO " + dataTable.TableName + " (" + columnNames + ") VALUES (" + parameters + ")";
					command = "INSERT INTO " + dataTable.TableName + " (" + columnNames + ") VALUES (" + valuesCommand + ")";
				}
				else if (dataTable.Rows.Count > 0)
				{
					command = "UPDATE " + dataTable.TableName + " SET " + valuesCommand + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Utils.ToLong(dataRow[0]));
					dataRow.EndEdit();
					update.CommandText = "UPDATE " + dataTable.TableName + " SET " + parameters + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Utils.ToLong(dataRow[0]));
				}
				if (modified)
				{
					Report(start, command);

					// Verifica che il dato non sia stato modificato
					if (update.CommandText.IndexOf("UPDATE ") == 0)
					{
						// Tries to lock the target row before updating; NOWAIT fails at once if
						// another session holds it instead of waiting out the lock timeout.
						command = "SELECT " + DataFunctions.Identity(dataTable.TableName) + " FROM " + dataTable.TableName + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Utils.ToLong(dataRow[0])) + " FOR UPDATE NOWAIT";
						Report(start, command);
						using (MySqlCommand select = new MySqlCommand(command, connection, transaction))
						{
							try
							{
								select.ExecuteScalar();
							}
							catch (Exception e)
							{
								Report(start, "**** LOCKED EXCEPTION ****");
								// A lock failure aborts only _SETTING updates; for other tables
								// the UPDATE below is still attempted.
								if (settingTable) throw;
							}
						}
					}

					// Aggiorna il dato
					try
					{
						update.ExecuteNonQuery();
						if (pendingSettingInsert)
						{
							DataColumn identityColumn = dataColumns[0];
							bool wasReadOnly = identityColumn.ReadOnly;
							try
							{
								// MySqlLastInsertedId resta valido anche quando altri insert
								// avvengono nello stesso scope/connessione dopo questo insert.
								identityColumn.ReadOnly = false;
								dataRow[identityColumn] = update.LastInsertedId;
							}
							finally
							{
								identityColumn.ReadOnly = wasReadOnly;
							}
						}
						// Inside a transaction _SETTING rows keep their pending state, which is
						// accepted only when no transaction is open.
						if (settingTable && !IsTransaction()) dataRow.AcceptChanges();

						// Errore se non viene fatto aggiornato dataRow, dicendo che risulta aggiornato, ma non nel dataRow.
						if (!settingTable && dataRow.RowState != DataRowState.Added && dataRow.RowState != DataRowState.Detached)
							dataRow.AcceptChanges();
					}
					catch (Exception ex)
					{
						throw;
					}
				}
			}
			finally
			{
				// The update command is disposed on every path, including when the UPDATE or the
				// lock check throws.
				if (update != null)
				{
					update.Dispose();
				}
			}

				}

		public override DataBaseEngine GetDataBaseEngine()
		{
			// Lets shared code tell which engine this driver serves.
			return DataBaseEngine.MySQL;
		}

	}
}
