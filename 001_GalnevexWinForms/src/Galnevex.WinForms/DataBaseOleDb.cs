/*
 * Database driver that reaches Access-format files through the ACE 12.0 OLE DB provider. The
 * static methods decide whether ACE should be used: a connection.xml setting is checked first,
 * then registry probes and a test connection. The instance side keeps one connection, opened by
 * Open and released by Close, plus a transaction that is shared by depth counting. Every command
 * is created with the current connection and transaction, so Open must run before any query.
 * Selects and deletes are built as SQL text, while Insert and Post bind values as positional "?"
 * parameters in column order.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Collections.Generic;

using Galnevex.Library.Data;
using System.Reflection;
using Microsoft.Win32;

namespace Galnevex.WinForms
{
	public class DataBaseOleDb : DataBaseDriver
	{
		/// <summary>
		/// Null until Open and set back to null by Close; Open returns early while it is set, so
		/// opening a second name without closing first is ignored.
		/// </summary>
		OleDbConnection connection;
		/// <summary>
		/// The one real OleDbTransaction, shared by every nested BeginTransaction; it is non-null
		/// only while transactionCount is above zero.
		/// </summary>
		OleDbTransaction transaction;
		/// <summary>
		/// Nesting depth of BeginTransaction calls; the real transaction is started at 0→1 and
		/// ended at 1→0.
		/// </summary>
		int transactionCount;

		/// <summary>
		/// Reports whether any Office version from 14.0 to 18.0 has an Access Connectivity Engine
		/// key under the native or WOW6432Node Office path. The key is read through
		/// Registry.LocalMachine, whose view depends on the process bitness.
		/// </summary>
		static private bool DetectAce32()
		{
			List<string> versions = new List<string>();

			string[] ace = {"14.0", "15.0", "16.0", "17.0", "18.0"};
			string[] keys = {"SOFTWARE\\Microsoft\\Office\\", "SOFTWARE\\WOW6432Node\\Microsoft\\Office\\"};

			foreach (string key in keys)
			{
				for (int index = 0; index < ace.Length; index++)
				{
					string skey = key + ace[index] + "\\Access Connectivity Engine";
					using (var subKey = Registry.LocalMachine.OpenSubKey(skey))
					{
						if (subKey != null)
						{
							versions.Add(ace[index]);
						}
					}
				}
			}

			if (versions.Count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Same probe as DetectAce32, but the hive is opened with RegistryView.Registry64, so the
		/// native 64-bit keys are read whatever the bitness of the process.
		/// </summary>
		static private bool DetectAce64()
		{
			List<string> versions = new List<string>();

			string[] ace = { "14.0", "15.0", "16.0", "17.0", "18.0" };

			using (var localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
			{
				for (int index = 0; index < ace.Length; index++)
				{
					string skey = "SOFTWARE\\Microsoft\\Office\\" + ace[index] + "\\Access Connectivity Engine";
					using (var subKey = localMachineKey.OpenSubKey(skey))
					{
						if (subKey != null)
						{
							versions.Add(ace[index]);
						}
					}
				}
			}

			if (versions.Count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Opens and closes a connection to DataBaseManager.SingleDataBaseName. Any exception, such
		/// as a missing provider or a missing file, gives false.
		/// </summary>
		static bool ConnectionTest()
		{
			try
			{
				string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + DataBaseManager.SingleDataBaseName;
				using (OleDbConnection connection = new OleDbConnection(connectionString))
				{
					connection.Open();
					connection.Close();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool DetectAce()
		{
			// The && chain short-circuits. For example, if both probes find keys,
			// DetectAce64()==false fails, so no test connection is attempted and the result is
			// false.
			return DetectAce32() && DetectAce64() == false && ConnectionTest() == true;
		}

		public static bool IsAce()
		{
			// The config file is looked for beside the executing assembly, not in the current
			// directory.
			string configPath = Path.Combine(Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), "connection.xml" );
			if (File.Exists(configPath) == true)
			{
				XMLParser xmlParser = new XMLParser();
				xmlParser.Load(configPath);

				// config
				if (xmlParser.GetNextPart("ConnectionConfig") == true)
				{
					// Only Method "Local" lets the file decide. Drivers "ACE" or "ACE OLEDB" force
					// true and "ODBC" forces false; any other value falls through to DetectAce.
					if (xmlParser["Method"].ToString() == "Local")
					{
						if (xmlParser["Driver"].ToString() == "ACE" || xmlParser["Driver"].ToString() == "ACE OLEDB")
						{
							return true;
						}
						if (xmlParser["Driver"].ToString() == "ODBC")
						{
							return false;
						}
					}
				}
			}

			return DataBaseOleDb.DetectAce();
		}

		public override void Open(string dataBaseName)
		{
			if (connection != null)
			{
				return;
			}

			// The base call runs first because the connection string reads this.DataBaseName,
			// which base.Open is expected to set.
			base.Open(dataBaseName);

			string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + this.DataBaseName;

			connection = new OleDbConnection(connectionString);
			connection.Open();
			// Resets the transaction state so nothing from an earlier session carries over.
			transaction = null;
			transactionCount = 0;
		}

		public override void CreateDataSet()
		{
			// Tables are rebuilt from scratch, one per user table in the file.
			ClearDataSet();
			DataTable schemaTable = connection.GetSchema(OleDbMetaDataCollectionNames.Tables);
			foreach (DataRow row in schemaTable.Rows)
			{
				// The OLE DB Tables schema also lists views and system tables under other
				// TABLE_TYPE values; only plain user tables are loaded.
				if (row["TABLE_TYPE"].ToString() == "TABLE")
				{
                    // Each table is fetched through Select with DataFunctions.WhereIdentity(name,
                    // 0). Insert(string) later takes its column list from this data set.
                    System.Data.DataTable dataTable = Select( "*", row[ "TABLE_NAME" ].ToString(), DataFunctions.WhereIdentity( row[ "TABLE_NAME" ].ToString(), 0 ) );
					dataSet.Tables.Add(dataTable);
				}
			}
		}

		public override void Close()
		{
			base.Close();

			if (connection == null)
			{
				return;
			}

			// A transaction still open at close is committed, not rolled back, whatever its
			// nesting depth.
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
			return (connection != null && connection.State == ConnectionState.Open);
		}

		private void Wait()
		{
		}

		private void Finish()
		{
		}

		private void Report(DateTime start, string message)
		{
		}

		public override void BeginTransaction()
		{
			// Only the outermost call starts a real transaction. For example, Begin, Begin,
			// Commit, Commit gives one transaction, committed on the second Commit.
			if (transactionCount == 0)
			{
				try
				{
					DateTime start = DateTime.Now;
					transaction = connection.BeginTransaction();
					Report(start, "**** BEGIN TRANSACTION ****");
				}
				catch (Exception)
				{
					throw;
				}
			}
			// If connection.BeginTransaction throws, the exception leaves before this line, so the
			// depth is not raised.
			transactionCount++;
		}

		public override bool IsTransaction()
		{
			return transactionCount > 0;
		}

		public override void Commit()
		{
			// Extra calls at depth 0 are ignored rather than throwing.
			if (transactionCount <= 0)
			{
				return;
			}
			transactionCount--;

			if (transactionCount == 0 && transaction != null)
			{
				DateTime start = DateTime.Now;
				transaction.Commit();
				transaction.Dispose();
				transaction = null;
				Report(start, "**** COMMIT ****");
			}
		}

		public override void Rollback()
		{
			// An inner Rollback only lowers the depth. For example, Begin, Begin, Rollback, Commit
			// goes 2→1→0 and ends in transaction.Commit, so the inner work is committed.
			if (transactionCount <= 0)
			{
				return;
			}
			transactionCount--;

			if (transactionCount == 0 && transaction != null)
			{
				DateTime start = DateTime.Now;
				transaction.Rollback();
				transaction.Dispose();
				transaction = null;
				Report(start, "**** ROLLBACK ****");
			}
		}

		public override void Command(string sql)
		{
			DateTime start = DateTime.Now;
			// The transaction is null outside a transaction, which makes the command run on its
			// own.
			using (OleDbCommand command = new OleDbCommand(sql, connection, transaction))
			{
				command.ExecuteNonQuery();
				Report(start, command.CommandText);
			}
		}

		public override DataTable Select(string query)
		{
			Wait();

			DateTime start = DateTime.Now;
			DataTable result = new DataTable();
			try
			{
				using (OleDbCommand command = new OleDbCommand(query, connection, transaction))
				{
					using (OleDbDataReader reader = command.ExecuteReader())
					{
						result.Load(reader);
					}
					// The table name is taken from the query text, which lets callers find the
					// table in a DataSet.
					result.TableName = DataFunctions.TableName(query);
					Report(start, command.CommandText);
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				Finish();
			}
			return result;
		}

		/// <summary>
		/// Clauses are appended in Access order: TOP, FROM, WHERE, GROUP BY, ORDER BY. For example,
		/// ("*", "T", "A=1", limit 5) gives "SELECT  TOP 5 * FROM T WHERE A=1". Empty or null
		/// clause arguments are left out.
		/// </summary>
		public override DataTable Select(string fields, string from,
			string where = "",
			string orderBy = "",
			string groupBy = "",
			int limit = 0, int offset = 0)
		{
			string query = "";

			// SELECT
			query += "SELECT ";
			if (limit > 0)
			{
				query += " TOP " + limit.ToString() + " ";
			}
			query += fields + " FROM " + from;

			// WHERE
			if (!string.IsNullOrEmpty(where))
			{
				query += " WHERE " + where;
			}

			// GROUP BY
			if (!string.IsNullOrEmpty(groupBy))
			{
				query += " GROUP BY " + groupBy;
			}
			// ORDER BY
			if (!string.IsNullOrEmpty(orderBy))
			{
				query += " ORDER BY " + orderBy;
			}

			return Select(query);
		}

		public override DataRow TopSelect(string fields, string from,
			string where = "",
			string orderBy = "",
			string groupBy = "")
		{
			DataTable result = Select(fields, from, where, orderBy, groupBy, 1, 0);
			// Returns null rather than throwing when nothing matches.
			return result.Rows.Count > 0 ? result.Rows[0] : null;
		}

		public override object SimpleSelect(string field, string from,
			string where = "",
			string orderBy = "",
			string groupBy = "")
		{
			Wait();

			DateTime start = DateTime.Now;

			string query = "";

			// TOP 1 caps the row count; ExecuteScalar then returns the first column of the first
			// row, or null when there are no rows.
			query += "SELECT TOP 1 " + field + " FROM " + from;
			if (!string.IsNullOrEmpty(where))
			{
				query += " WHERE " + where;
			}
			if (!string.IsNullOrEmpty(groupBy))
			{
				query += " GROUP BY " + groupBy;
			}
			if (!string.IsNullOrEmpty(orderBy))
			{
				query += " ORDER BY " + orderBy;
			}

			OleDbCommand command = new OleDbCommand(query, connection, transaction);
			object result;
			try
			{
				result = command.ExecuteScalar();
				Report(start, command.CommandText);
			}
			finally
			{
				command.Dispose();
				command = null;

				Finish();
			}

			return result;
		}

		public override void Delete(string tableName, string where = "")
		{
			// Where must not be null, because its Length is read. An empty where deletes every row
			// in the table.
			if (where.Length > 0)
			{
				Command("DELETE FROM " + tableName + " WHERE " + where);
			}
			else
			{
				Command("DELETE FROM " + tableName);
			}
		}

		/// <summary>
		/// Adds a new row to the database and to dataTable. The row is created from the table's
		/// schema and filled by setDataRow. Its values are bound to positional "?" parameters, so
		/// parameters must be added in the same order as the field list.
		/// </summary>
		public override DataRow Insert(DataTable dataTable,
			SetDataRowDelegate setDataRow = null)
		{
			DateTime start = DateTime.Now;
			DataRow dataRow = dataTable.NewRow();
			DataColumnCollection dataColumns = dataTable.Columns;
			string fields = "";
			string values_param = "";
			string values_report = "";
			long identity = 0;

			using (OleDbCommand command = new OleDbCommand())
			{
				command.Connection = connection;
				command.Transaction = transaction;

				// Column 0 is the identity and is skipped; for _ATTACHMENT it is included instead
				// and filled from DataBase.GetId().
				int column = 1;
				if (dataRow.Table.TableName == "_ATTACHMENT")
				{
					column = 0;
				}

				if (setDataRow != null)
				{
					setDataRow(dataRow);
				}

				for (int index = column; index < dataColumns.Count; index++)
				{
					if (values_param.Length > 0)
					{
						fields += ", ";
						values_param += ", ";
						values_report += ", ";
					}
					fields += "`" + dataColumns[index].ColumnName + "`";

					if (index == 0 && dataRow.Table.TableName == "_ATTACHMENT")
					{
						identity = DataBase.GetId();
						values_param += identity.ToString();
						values_report += identity.ToString();
					}
					else
					{
						values_param += "?";

						// MaxLength is tested before the type, so a column longer than 255
						// characters binds as VarChar whatever its DataType.
						if (dataColumns[index].MaxLength > 255)
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.VarChar).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "Byte[]")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.LongVarBinary).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "Decimal")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.Currency).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "DateTime")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.Date).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "Int32")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.Integer).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "Int64")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.BigInt).Value = dataRow[index];
						}

						else if (dataColumns[index].DataType.Name == "String")
						{
							if (dataColumns[index].MaxLength > 0)
							{
								// Strings with a declared length are passed through
								// Utils.Substring with MaxLength before binding.
								command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.VarChar).Value = Utils.Substring(dataRow[index], dataColumns[index].MaxLength);
							}
							else
							{
								command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.VarChar).Value = dataRow[index];
							}
						}

						else
						{
							command.Parameters.AddWithValue("@" + dataColumns[index].ColumnName, dataRow[index]);
						}

						// values_report only feeds Report and is never executed.
						values_report += string.Format("'{0}'", dataRow[index]);
					}
				}
				command.CommandText = "INSERT INTO " + dataTable.TableName + " (" + fields + ") VALUES (" + values_param + ")";

				values_report = "INSERT INTO " + dataTable.TableName + " (" + fields + ") VALUES (" + values_report + ")";

				command.ExecuteNonQuery();
				// The row joins the table only after the INSERT has succeeded, and AcceptChanges
				// marks it Unchanged.
				dataTable.Rows.Add(dataRow);
				dataRow.AcceptChanges();
				command.Parameters.Clear();
			}

			if (dataRow.Table.TableName != "_ATTACHMENT")
			{
				// @@IDENTITY is read on the same connection and transaction straight after the
				// INSERT, so it returns the key that insert generated.
				using (OleDbCommand command = new OleDbCommand("SELECT @@IDENTITY", connection, transaction))
				{
					identity = Utils.ToLong(command.ExecuteScalar());
					// A result of 0 leaves column 0 as setDataRow filled it.
					if (identity != 0)
					{
						dataRow.BeginEdit();
						// ReadOnly is lifted just long enough to write the key, then restored.
						dataRow.Table.Columns[0].ReadOnly = false;
						dataRow[0] = identity;
						dataRow.Table.Columns[0].ReadOnly = true;
					}
				}
			}
			else
			{
				dataRow.BeginEdit();
				dataRow.Table.Columns[0].ReadOnly = false;
				dataRow[0] = identity;
				dataRow.Table.Columns[0].ReadOnly = true;
			}

			Report(start, values_report);

			return dataRow;
		}

		public override DataRow Insert(string table,
			SetDataRowDelegate setDataRow = null)
		{
			return Insert(DataSet.Tables[table], setDataRow);
		}

		public override DataRow Update(string table, long id)
		{
			// Returns null when no row has that id. Otherwise the row is left in edit mode, so
			// changes stay proposed until Post calls EndEdit.
			System.Data.DataRow result = TopSelect("*", table, DataFunctions.WhereIdentity(table, id));
			if (result != null)
			{
				result.BeginEdit();
			}
			return result;
		}

		/// <summary>
		/// Writes one row back. Added or Detached rows become an INSERT of every column from the
		/// start column on. Other rows become an UPDATE of only the columns whose Original and
		/// Current values differ, keyed by the id in column 0.
		/// </summary>
		public override void Post(DataRow dataRow)
		{
			using (OleDbCommand command = new OleDbCommand())
			{
				command.Connection = connection;
				command.Transaction = transaction;

				DateTime start = DateTime.Now;

                System.Data.DataTable dataTable = dataRow.Table;
                System.Data.DataColumnCollection dataColumns = dataRow.Table.Columns;

				string fields = "";
				string values = "";
				string report = "";
				string debug = "";

				int column = 1;
				// Column 0 is included only for a new _ATTACHMENT row, whose key is supplied
				// rather than generated.
				if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached || (dataTable.Rows.Count == 0))
				{
					if (dataRow.Table.TableName == "_ATTACHMENT")
					{
						column = 0;
					}
				}

				bool modified = false;

				for (int index = 0; index < dataColumns.Count; index++)
				{
					int maxLength = dataRow.Table.Columns[index].MaxLength;
					string columnName = dataRow.Table.Columns[index].ColumnName;

					// Every over-long value is cut to MaxLength before EndEdit, so the cut value
					// is compared and bound.
					if (maxLength > 0 && dataRow[columnName].ToString().Length > maxLength)
					{
						dataRow[columnName] = Utils.Substring(dataRow[columnName].ToString(), maxLength);
					}
				}

				// EndEdit turns proposed values into Current, so the comparison below sees the
				// caller's edits.
				dataRow.EndEdit();

				for (int index = column; index < dataColumns.Count; index++)
				{
                    // RowState is tested first because Added and Detached rows have no Original
                    // version; the || short-circuit avoids reading it.
                    if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached || !dataRow[index, DataRowVersion.Original].Equals(dataRow[index, DataRowVersion.Current]))
					{
						if (values.Length > 0)
						{
							fields += ", ";
							values += ", ";
							report += ", ";
						}

						if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached || dataTable.Rows.Count == 0)
						{
							fields += "`" + dataColumns[index].ColumnName + "`";
							values += "?";
							report += "'" + dataRow[index].ToString() + "'";
						}
						else if (dataRow.RowState == DataRowState.Modified || dataTable.Rows.Count > 0)
						{
							values += "`" + dataColumns[index].ColumnName + "` = ?";
							report += dataColumns[index].ColumnName + " = '" + dataRow[index].ToString() + "'";
						}

						// A null Boolean is sent as false.
						if (dataColumns[index].DataType.Name == "Boolean" && dataRow[index] == System.DBNull.Value)
						{
							dataRow[index] = false;
						}

						if (dataColumns[index].MaxLength > 255)
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.VarChar).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "Byte[]")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.LongVarBinary).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "Decimal")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.Currency).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "DateTime")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.Date).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "Int32")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.Integer).Value = dataRow[index];
						}
						else if (dataColumns[index].DataType.Name == "Int64")
						{
							command.Parameters.Add("@" + dataColumns[index].ColumnName, OleDbType.BigInt).Value = dataRow[index];
						}
						else
						{
							if (dataColumns[index].DataType.Name == "String")
							{
								if (dataColumns[index].MaxLength > 0)
								{
									if (dataRow[index].ToString().Length > dataColumns[index].MaxLength)
									{
										dataRow[index] = dataRow[index].ToString().Substring(0, dataColumns[index].MaxLength);
									}
								}
							}

							command.Parameters.AddWithValue("@" + dataColumns[index].ColumnName, dataRow[index]);
						}
						modified = true;
					}
				}

				if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached)
				{
					command.CommandText = "INSERT INTO " + dataTable.TableName + " (" + fields + ") VALUES (" + values + ")";
					debug = "INSERT INTO " + dataTable.TableName + " (" + fields + ") VALUES (" + report + ")";
				}
				else if (dataRow.RowState == DataRowState.Modified)
				{
					// The row is located by the identity in column 0, converted to long.
					command.CommandText = "UPDATE " + dataTable.TableName + " SET " + values + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Convert.ToInt64(dataRow[0]));
					debug = "UPDATE " + dataTable.TableName + " SET " + report + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Convert.ToInt64(dataRow[0]));
				}
				else if (dataTable.Rows.Count == 0)
				{
					dataTable.Rows.Add(dataRow);

					command.CommandText = "INSERT INTO " + dataTable.TableName + " (" + fields + ") VALUES (" + values + ")";
					debug = "INSERT INTO " + dataTable.TableName + " (" + fields + ") VALUES (" + report + ")";
				}
				else if (dataTable.Rows.Count > 0)
				{
					debug = "UPDATE " + dataTable.TableName + " SET " + report + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Convert.ToInt64(dataRow[0]));

					dataRow.EndEdit();

					command.CommandText = "UPDATE " + dataTable.TableName + " SET " + values + " WHERE " + DataFunctions.WhereIdentity(dataTable.TableName, Convert.ToInt64(dataRow[0]));
				}

				// Nothing is executed when no column was bound. For example, an Unchanged row
				// whose values all match its Original sends no SQL.
				if (modified)
				{
					command.ExecuteNonQuery();
					command.Parameters.Clear();

					// Added rows keep their Added state after the INSERT, so posting the same row
					// again builds another INSERT.
					if (dataRow.RowState != DataRowState.Added && dataRow.RowState != DataRowState.Detached)
					{
						dataRow.AcceptChanges();
					}

					Report(start, debug);
				}
			}
		}

		public override DataBaseEngine GetDataBaseEngine()
		{
			return DataBaseEngine.MicrosoftAccessDAO;
		}

		/// <summary>
		/// The live connection, or null when closed; commands made from it should also set
		/// Transaction while a transaction is open.
		/// </summary>
		public OleDbConnection Connection
		{
			get { return connection; }
		}
	}
}
