/*
 * Implements the DataBaseDriver contract on one SQLite connection. Open attaches an existing file,
 * CreateDataSet loads the columns of every user table into the shared DataSet, and the select,
 * insert and post methods build SQL text and run it on that connection. Every command is bound to
 * the current transaction, so all work between the outermost BeginTransaction and the call that
 * ends it runs in one SQLite transaction. Insert and Post pass row values as parameters and copy a
 * rowid assigned by SQLite back into column 0.
 */
using Galnevex.Library.Data;
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace Galnevex.WinForms
{
	public class DataBaseSQLite : DataBaseDriver
	{
		/// <summary>
		/// Null until Open runs and again after Close. Open returns early while this is set, so a
		/// second Open with another file name keeps the first file.
		/// </summary>
		private SqliteConnection connection;
		private SqliteTransaction transaction;

		/// <summary>
		/// Nesting depth of BeginTransaction calls. Only the step from 0 to 1 starts a SQLite
		/// transaction, and only the step back to 0 ends it.
		/// </summary>
		private int transactionCount;

		/// <summary>
		/// Plik bazy danych (zostaje po Close, bo eksport i import kopiują go po zamknięciu bazy)
		/// </summary>
		public string FileName { get { return fileName; } }
		private string fileName;

		public override void Open(string dataBaseName)
		{
			if (connection != null) return;

			base.Open(dataBaseName);
			fileName = dataBaseName;

			// FailIfMissing=True makes Open throw for a file that does not exist, instead of
			// creating an empty database.
			this.connection = new SqliteConnection("Data Source=" + DataBaseName + ";FailIfMissing=True");
			connection.Open();

			// The new connection starts with no open transaction and a depth of zero.
			transaction = null;
			transactionCount = 0;
		}

		public override void CreateDataSet()
		{
			ClearDataSet();
			// Lists the user tables and leaves out SQLite's internal sqlite_ tables. Each table's
			// columns come from a select whose filter is built by DataFunctions.WhereIdentity for
			// identity 0, and the table is stored under the name that Select gives it.
			foreach (DataRow schemaRow in Select("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'").Rows)
			{
				var dataTable = Select("*", schemaRow["name"].ToString(), DataFunctions.WhereIdentity(schemaRow["name"].ToString(), 0), "", "", 0, 0);
				SetAutoIncrement(dataTable);
				base.dataSet.Tables.Add(dataTable);
			}
		}

		/// <summary>
		/// Kolumna INTEGER PRIMARY KEY jest aliasem rowid, więc baza sama nadaje jej wartość (DataTable.Load tego nie oznacza)
		/// </summary>
		private void SetAutoIncrement(DataTable dataTable)
		{
			if (dataTable.Columns.Count == 0) return;
			int count = Utils.ToInt(SimpleSelect("COUNT(*)", "pragma_table_info('" + dataTable.TableName.Replace("'", "''") + "')", "pk = 1 AND name = '" + dataTable.Columns[0].ColumnName.Replace("'", "''") + "' AND upper(type) = 'INTEGER'"));
			if (count > 0)
			{
				// Tymczasowe identyfikatory nowych wierszy są ujemne, więc nie powtarzają identyfikatorów z bazy
				dataTable.Columns[0].AutoIncrementSeed = -1;
				dataTable.Columns[0].AutoIncrementStep = -1;
				// AutoIncrement is switched on after seed and step are set. Rows made by NewRow
				// then get -1, -2, -3 and so on until Insert or Post writes the database id into
				// column 0.
				dataTable.Columns[0].AutoIncrement = true;
			}
		}

		public override void Close()
		{
			// The base class is closed first. An open transaction is then committed, not rolled
			// back, whatever its nesting depth.
			base.Close();
			if (connection != null)
			{
				if (transaction != null)
				{
					if (transactionCount > 0)
						transaction.Commit();

					transaction.Dispose();
					transaction = null;
					transactionCount = 0;
				}

				connection.Close();
				connection.Dispose();
				connection = null;
			}
		}

		public override bool IsActive()
		{
			return connection != null && connection.State == ConnectionState.Open;
		}

		#region Transaction

		public override void BeginTransaction()
		{
			// Example: Begin, Begin, Commit, Commit opens one SQLite transaction, and only the
			// second Commit commits it.
			if (transactionCount == 0)
				this.transaction = this.connection.BeginTransaction();
			transactionCount++;
		}

		public override void Commit()
		{
			// Commit with no open transaction does nothing.
			if (transactionCount > 0)
			{
				transactionCount--;
				if (transactionCount == 0 && transaction != null)
				{
					transaction.Commit();
					transaction.Dispose();
					transaction = null;
				}
			}
		}

		public override void Rollback()
		{
			// A Rollback inside a nested transaction only lowers the counter. SQLite rolls back
			// only when this call brings the count to zero.
			if (transactionCount > 0)
			{
				transactionCount--;
				if (transactionCount == 0 && transaction != null)
				{
					transaction.Rollback();
					transaction.Dispose();
					transaction = null;
				}
			}
		}

		public override bool IsTransaction()
		{
			return transactionCount > 0;
		}

		#endregion
		#region Selection
		public override void Command(string sql)
		{
			// The transaction field is null outside a transaction, so the command then runs in
			// SQLite's autocommit mode.
			using (SqliteCommand command = new SqliteCommand(sql, this.connection, this.transaction))
				command.ExecuteNonQuery();
		}

		public override DataTable Select(string query)
		{
			DataTable dataTable = new DataTable();
			using (SqliteCommand command = new SqliteCommand(query, this.connection, this.transaction))
			{
				using (SqliteDataReader dataReader = command.ExecuteReader())
					dataTable.Load(dataReader);

				// The table is named from the query text. CreateDataSet stores tables under this
				// name, and Insert(string) finds them by it.
				dataTable.TableName = DataFunctions.TableName(query);
			}

			// Tables named _SETTING, in any letter case, also get negative temporary ids,
			// whichever query loaded them.
			if (string.Equals(dataTable.TableName, "_SETTING", StringComparison.OrdinalIgnoreCase))
				SetAutoIncrement(dataTable);
			return dataTable;
		}

		private static string Query(string fields, string from, string where, string orderBy, string groupBy)
		{
			// Clauses are appended in the order SQL requires: WHERE, then GROUP BY, then ORDER BY.
			// A null or empty argument leaves its clause out.
			string query = "SELECT " + fields + " FROM " + from;

			if (!string.IsNullOrEmpty(where))
				query += " WHERE " + where;

			if (!string.IsNullOrEmpty(groupBy))
				query += " GROUP BY " + groupBy;
			if (!string.IsNullOrEmpty(orderBy))
				query += " ORDER BY " + orderBy;
			return query;
		}

		public override DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0)
		{
			string query = Query(fields, from, where, orderBy, groupBy);
			// LIMIT and OFFSET are added only for a positive limit, so limit 0 returns all rows
			// and the offset is ignored. Limit 10 with offset 20 returns rows 21 to 30.
			if (limit > 0)
				query += " LIMIT " + limit.ToString() + " OFFSET " + offset.ToString();
			return Select(query);
		}

		public override DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			DataTable table = Select(fields, from, where, orderBy, groupBy, 1, 0);
			// Returns null, not an exception, when nothing matches.
			if (table.Rows.Count > 0)
				return table.Rows[0];
			return null;
		}

		public override object SimpleSelect(string field, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			// ExecuteScalar returns the first column of the first row, or null when no row
			// matches.
			using (SqliteCommand command = new SqliteCommand(Query(field, from, where, orderBy, groupBy) + " LIMIT 1", this.connection, this.transaction))
				return command.ExecuteScalar();
		}
		#endregion
		#region Insert/Update/Delete

		public override void Delete(string tableName, string where = "")
		{
			// An empty filter deletes every row of the table.
			if (where.Length > 0)
				Command("DELETE FROM " + tableName + " WHERE " + where);
			else
				Command("DELETE FROM " + tableName);
		}

		private long LastInsertRowId()
		{
			// last_insert_rowid is tracked per connection. It must run on this connection after
			// the INSERT whose id is wanted.
			using (SqliteCommand command = new SqliteCommand("SELECT last_insert_rowid()", this.connection, this.transaction))
				return Utils.ToLong(command.ExecuteScalar());
		}

		public override DataRow Insert(DataTable dataTable, SetDataRowDelegate setDataRow = null)
		{
			// NewRow gives an auto-increment column 0 a negative temporary id. The row joins the
			// DataTable only after the INSERT has succeeded.
			DataRow dataRow = dataTable.NewRow();
			DataColumnCollection collection = dataTable.Columns;

			string sqlFields = "";
			string sqlParameters = "";
			long id = 0;

			using (SqliteCommand command = new SqliteCommand(this.connection))
			{
				command.Transaction = this.transaction;

				// An auto-increment column 0 is left out of the INSERT so SQLite assigns it.
				// Otherwise column 0 is written first, as a literal id taken from DataBase.GetId.
				int start_index = collection[0].AutoIncrement ? 1 : 0;

				// The callback fills values before they are turned into parameters. Any value it
				// puts in column 0 is overwritten below.
				setDataRow?.Invoke(dataRow);

				for (int index = start_index; index < collection.Count; index++)
				{
					if (sqlParameters.Length > 0)
					{
						sqlFields += ", ";
						sqlParameters += ", ";
					}

					sqlFields += collection[index].ColumnName;
					if (index == 0)
					{
						id = DataBase.GetId();
						sqlParameters += id.ToString();
					}
					else
					{
						sqlParameters += "?";
						// Nowy wpis jest pusty do zapisu edytora: kolumna tekstowa NOT NULL dostaje pusty tekst
						if (dataRow[index] == DBNull.Value && !collection[index].AllowDBNull && collection[index].DataType == typeof(string))
							dataRow[index] = "";
						// Parameters are added in the same order as the ? placeholders in the
						// VALUES list.
						command.Parameters.AddWithValue("@" + collection[index].ColumnName, dataRow[index]);
					}
				}

				command.CommandText = "INSERT INTO " + dataTable.TableName + " (" + sqlFields + ") VALUES (" + sqlParameters + ")";

				command.ExecuteNonQuery();
				dataTable.Rows.Add(dataRow);
			}

			// For auto-increment tables the id comes from SQLite. Otherwise it is the GetId value
			// already written.
			if (collection[0].AutoIncrement)
				id = LastInsertRowId();

			dataRow.BeginEdit();
			dataRow[0] = id;

			// AcceptChanges ends the edit and marks the row Unchanged, so a later Post treats it
			// as an update.
			dataRow.AcceptChanges();

			return dataRow;
		}

		public override DataRow Insert(string table, SetDataRowDelegate setDataRow = null)
		{
			// Looks the table up in the DataSet filled by CreateDataSet. The name must match a
			// table loaded there.
			return Insert(DataSet.Tables[table], setDataRow);
		}

		public override DataRow Update(string table, long id)
		{
			// Returns null when no row has this id. Otherwise the row is put into edit mode, so
			// Post can compare its original and current values.
			DataRow result = TopSelect("*", table, DataFunctions.WhereIdentity(table, id), "", "");
			if (result != null)
				result.BeginEdit();
			return result;
		}

		public override void Post(DataRow dataRow)
		{
			using (SqliteCommand command = new SqliteCommand(this.connection))
			{
				DataTable table = dataRow.Table;
				DataColumnCollection collection = table.Columns;

				string sqlFields = "";
				string sqlValues = "";

				command.Transaction = this.transaction;

				// Rows that are Detached (made by NewRow but never added) or Added are written
				// with INSERT. Rows in any other state are written with UPDATE.
				bool inserted = dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached;
				// Column 0 is written only for an insert into a table without auto-increment. An
				// UPDATE never changes the id.
				int start_index = inserted && !collection[0].AutoIncrement ? 0 : 1;

				for (int index = 0; index < collection.Count; index++)
				{
					int max_length = collection[index].MaxLength;
					// Text longer than MaxLength is cut with Utils.Substring before EndEdit.
					// MaxLength defaults to -1, which skips the check.
					if (max_length > 0 && dataRow[index].ToString().Length > max_length)
						dataRow[index] = Utils.Substring(dataRow[index].ToString(), max_length);
				}

				// EndEdit makes the edited values the Current version that is compared below.
				dataRow.EndEdit();

				bool modified = false;
				for (int index = start_index; index < collection.Count; index++)
				{
					// For an update, only columns whose Current value differs from Original are
					// written. DBNull equals DBNull, so a column left empty is skipped.
					if (!inserted && dataRow[index, DataRowVersion.Original].Equals(dataRow[index, DataRowVersion.Current]))
						continue;

					if (sqlValues.Length > 0)
					{
						sqlFields += ", ";
						sqlValues += ", ";
					}

					if (inserted)
					{
						sqlFields += collection[index].ColumnName;
						sqlValues += "?";
					}
					else
						sqlValues += collection[index].ColumnName + " = ?";

					// A null bool column is stored as false, in the row and in the parameter
					// alike.
					if (collection[index].DataType == typeof(bool) && dataRow[index] == DBNull.Value)
						dataRow[index] = false;

					command.Parameters.AddWithValue("@" + collection[index].ColumnName, dataRow[index]);
					modified = true;
				}

				// With nothing to write, no SQL runs and AcceptChanges is not called.
				if (!modified)
					return;

				if (inserted)
					command.CommandText = "INSERT INTO " + table.TableName + " (" + sqlFields + ") VALUES (" + sqlValues + ")";
				else
					command.CommandText = "UPDATE " + table.TableName + " SET " + sqlValues + " WHERE " + DataFunctions.WhereIdentity(table.TableName, Convert.ToInt64(dataRow[0]));

				command.ExecuteNonQuery();

				// An auto-increment id, or a column 0 sent as NULL, is read back from SQLite.
				// ReadOnly is lifted only for this assignment and then restored.
				if (inserted && (collection[0].AutoIncrement || dataRow[0] == DBNull.Value))
				{
					// Identyfikator nadany przez bazę
					bool readOnly = collection[0].ReadOnly;
					collection[0].ReadOnly = false;
					dataRow[0] = LastInsertRowId();
					collection[0].ReadOnly = readOnly;
				}

				// Only an update calls AcceptChanges here. An inserted row keeps its Added or
				// Detached state.
				if (!inserted)
					dataRow.AcceptChanges();
			}
		}
		#endregion
		#region Provider

		public override DataBaseEngine GetDataBaseEngine()
		{
			return DataBaseEngine.SQLite;
		}
		#endregion
	}
}
