/*
 * Implements a DataBaseDriver over ODBC for Access database files. It opens the connection, loads
 * tables into DataTables, runs SQL, and inserts or posts rows inside a counted transaction. Every
 * command is built on the shared connection and the current transaction field, so any command
 * issued between the outermost BeginTransaction and its matching Commit or Rollback joins that
 * transaction. SQL text is built by joining the caller's fragments into one string. Row values are
 * sent as positional "?" parameters, added in the same column order as the placeholders. Open, or
 * the constructor that takes a connection string, must run before any other call.
 */
using Galnevex.Library.Data;
using System;
using System.Data;
using System.Data.Odbc;

namespace Galnevex.WinForms
{
	public class DataBaseOdbc : DataBaseDriver
	{
		public OdbcConnection Connection { get { return connection; } }
		private OdbcConnection connection;
		
		public OdbcTransaction Transaction { get { return transaction; } }
		private OdbcTransaction transaction;
		
		/// <summary>
		/// Nesting depth of BeginTransaction calls. Only the change from 0 to 1 starts a real
		/// OdbcTransaction, and only the return to 0 commits or rolls it back.
		/// </summary>
		private int transactionCount;

		public DataBaseOdbc() { }

		/// <summary>
		/// Opens the connection at once. A later Open call then returns early and keeps this
		/// connection.
		/// </summary>
		public DataBaseOdbc(string connectionString)
		{
			connection = new OdbcConnection(connectionString);
			connection.Open();
		}

		public override void Open(string dataBaseName)
		{
			// A second Open is ignored, even if it names another file, until Close sets the
			// connection back to null.
			if (connection != null) return;

			base.Open(dataBaseName);

			// Reads DataBaseName, which the base.Open call above sets, so that call must come
			// first.
			this.connection = new OdbcConnection("Driver=Microsoft Access Driver (*.mdb); DBQ=" + DataBaseName);
			connection.Open();

			transaction = null;
			transactionCount = 0;
		}

		public override void CreateDataSet()
		{
			ClearDataSet();
			// Only schema rows whose TABLE_TYPE is exactly "TABLE" are loaded; any other type,
			// such as a view, is skipped.
			foreach (DataRow schemaRow in connection.GetSchema(OdbcMetaDataCollectionNames.Tables).Rows)
				if (schemaRow["TABLE_TYPE"].ToString() == "TABLE")
				{
					// Each table is queried with the condition DataFunctions.WhereIdentity builds
					// for id 0. The resulting DataTable, named by DataFunctions.TableName, is
					// added to the data set that ClearDataSet emptied above.
					var dataTable = Select("*", schemaRow["TABLE_NAME"].ToString(), DataFunctions.WhereIdentity(schemaRow["TABLE_NAME"].ToString(), 0), "", "", 0, 0);
					base.dataSet.Tables.Add(dataTable);
				}
		}

		public override void Close()
		{
			base.Close();
			if (connection != null)
			{
				if (transaction != null)
				{
					// Close commits a pending transaction whatever the nesting depth, so closing
					// with Begin calls still open keeps their work.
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

		private void Report(DateTime start, string message)
		{
		}
		#region Transaction

		public override void BeginTransaction()
		{
			// The count is raised before the attempt, and the catch lowers it again, so a failed
			// begin leaves IsTransaction false. Example: Begin, Begin gives count 2 and one
			// transaction; the first Commit gives 1 and commits nothing; the second gives 0 and
			// commits.
			transactionCount++;
			if (transactionCount == 1)
			{
				try
				{
					DateTime start = DateTime.Now;

					this.transaction = this.connection.BeginTransaction();

					Report(start, "**** BEGIN TRANSACTION ****");
				}
				catch (Exception)
				{
					transactionCount--;
					throw;
				}
			}
		}


		public override void Commit()
		{
			// With no open transaction, Commit does nothing.
			if (transactionCount > 0)
			{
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
		}

		public override void Rollback()
		{
			if (transactionCount > 0)
			{
				// An inner Rollback only lowers the count. After Begin, Begin, Rollback, Commit,
				// the outer Commit commits everything, including the inner work.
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
		}

		public override bool IsTransaction()
		{
			return transactionCount > 0;
		}

		#endregion
		#region Selection
		public override void Command(string sql)
		{
			DateTime start = DateTime.Now;

			// When no transaction is open, the field is null and the command runs outside any
			// transaction.
			using (OdbcCommand command = new OdbcCommand(sql, this.connection, this.transaction))
			{
				command.ExecuteNonQuery();

				Report(start, command.CommandText);
			}
		}

		public override DataTable Select(string query)
		{
			DateTime start = DateTime.Now;

			DataTable dataTable = new DataTable();
			using (OdbcCommand command = new OdbcCommand(query, this.connection, this.transaction))
			{
				using (OdbcDataReader dataReader = command.ExecuteReader())
					dataTable.Load(dataReader);

				dataTable.TableName = DataFunctions.TableName(query);
				Report(start, command.CommandText);
			}
			return dataTable;
		}

		public override DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0)
		{
			string query = "";

			query += "SELECT ";
			// Limit becomes an Access TOP clause. Example: Select("*", "T", "Id=5", "Name", "",
			// 10) gives "SELECT  TOP 10 * FROM T WHERE Id=5 ORDER BY Name". GROUP BY is always
			// placed before ORDER BY.
			if (limit > 0)
				query += " TOP " + limit.ToString() + " ";
			query += fields + " FROM " + from;

			if (!string.IsNullOrEmpty(where))
				query += " WHERE " + where;

			if (!string.IsNullOrEmpty(groupBy))
				query += " GROUP BY " + groupBy;
			if (!string.IsNullOrEmpty(orderBy))
				query += " ORDER BY " + orderBy;
			return Select(query);
		}

		public override DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			// Asks for at most one row and returns it, or null when nothing matches.
			DataTable table = Select(fields, from, where, orderBy, groupBy, 1, 0);
			if (table.Rows.Count > 0)
				return table.Rows[0];
			return null;
		}

		public override object SimpleSelect(string field, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			DateTime start = DateTime.Now;

			string query = "SELECT TOP 1 " + field + " FROM " + from;
			if (!string.IsNullOrEmpty(where))
				query += " WHERE " + where;

			if (!string.IsNullOrEmpty(groupBy))
				query += " GROUP BY " + groupBy;
			if (!string.IsNullOrEmpty(orderBy))
				query += " ORDER BY " + orderBy;
			using (OdbcCommand command = new OdbcCommand(query, this.connection, this.transaction))
			{
				// ExecuteScalar gives the first column of the first row, or null when no row
				// matches.
				object result = command.ExecuteScalar();
				Report(start, command.CommandText);
				return result;
			}
		}
		#endregion
		#region Insert/Update/Delete

		public override void Delete(string tableName, string where = "")
		{
			// where must not be null, since its Length is read. An empty where deletes every row
			// of the table.
			if (where.Length > 0)
				Command("DELETE FROM " + tableName + " WHERE " + where);
			else
				Command("DELETE FROM " + tableName);
		}

		public override DataRow Insert(DataTable dataTable, SetDataRowDelegate setDataRow = null)
		{
			DateTime start = DateTime.Now;
			DataRow dataRow = dataTable.NewRow();

			DataColumnCollection collection = dataTable.Columns;

			string sqlFields = "";
			string sqlParameters = "";
			string simpleLogSql = "";
			long id = 0;

			using (OdbcCommand command = new OdbcCommand())
			{
				command.Connection = this.connection;
				command.Transaction = this.transaction;

				// An auto-increment first column is left out, so the database generates its value.
				int start_index = dataRow.Table.Columns[0].AutoIncrement ? 1 : 0;

				// The callback fills the new row before any value is read into the parameters.
				setDataRow?.Invoke(dataRow);

				for (int index = start_index; index < collection.Count; index++)
				{
					if (sqlParameters.Length > 0)
					{
						sqlFields += ", ";
						sqlParameters += ", ";
						simpleLogSql += ", ";
					}

					sqlFields += collection[index].ColumnName;
					// A non-auto-increment key comes from DataBase.GetId() and is written into the
					// SQL as a literal, not as a parameter.
					if (index == 0 && !dataRow.Table.Columns[index].AutoIncrement)
					{
						id = DataBase.GetId();
						sqlParameters += id.ToString();
						simpleLogSql += id.ToString();
					}
					else
					{
						sqlParameters += "?";
						// ODBC parameters are positional, so the names are only labels and the add
						// order must match the "?" order. Columns longer than 255 are sent as
						// OdbcType.Text.
						if (collection[index].MaxLength > 255)
							command.Parameters.Add("@" + collection[index].ColumnName, OdbcType.Text).Value = dataRow[index];
						else
							command.Parameters.AddWithValue("@" + collection[index].ColumnName, dataRow[index]);
						simpleLogSql += string.Format("'{0}'", dataRow[index]);
					}
				}

				command.CommandText = "INSERT INTO " + dataTable.TableName + " (" + sqlFields + ") VALUES (" + sqlParameters + ")";

				simpleLogSql = "INSERT INTO " + dataTable.TableName + " (" + sqlFields + ") VALUES (" + simpleLogSql + ")";

				command.ExecuteNonQuery();
				// The row joins the DataTable only after the INSERT has run without throwing.
				dataTable.Rows.Add(dataRow);

				command.Parameters.Clear();
			}

			if (dataRow.Table.Columns[0].AutoIncrement)
			{
				// @@IDENTITY is read on the same connection and transaction, which yields the key
				// just generated. Column 0 is briefly made writable to store it; a result of 0
				// leaves the row unchanged.
				using (OdbcCommand command = new OdbcCommand("SELECT @@IDENTITY", this.connection, this.transaction))
				{
					id = Utils.ToLong(command.ExecuteScalar());
					if (id != 0)
					{
						dataRow.BeginEdit();
						dataRow.Table.Columns[0].ReadOnly = false;
						dataRow[0] = id;
						dataRow.Table.Columns[0].ReadOnly = true;
					}
				}
			}
			else
			{
				dataRow.BeginEdit();
				dataRow.Table.Columns[0].ReadOnly = false;
				dataRow[0] = id;
				dataRow.Table.Columns[0].ReadOnly = true;
			}

			// Ends the edit opened above and marks the row Unchanged, so a later Post treats it as
			// an existing row.
			dataRow.AcceptChanges();
			Report(start, simpleLogSql);

			return dataRow;
		}

		public override DataRow Insert(string table, SetDataRowDelegate setDataRow = null)
		{
			// The table is looked up in DataSet, so CreateDataSet must have loaded it first.
			return Insert(DataSet.Tables[table], setDataRow);
		}

		public override DataRow Update(string table, long id)
		{
			// Returns the row already in edit mode, or null when no row has that id. The caller
			// changes fields and then calls Post.
			DataRow result = TopSelect("*", table, DataFunctions.WhereIdentity(table, id), "", "");
			if (result != null)
				result.BeginEdit();
			return result;
		}


		public override void Post(DataRow dataRow)
		{
			using (OdbcCommand command = new OdbcCommand())
			{
				DateTime start = DateTime.Now;

				DataTable table = dataRow.Table;
				DataColumnCollection collection = dataRow.Table.Columns;

				string sqlFields = "";
				string sqlValues = "";
				string simpleLogSql = "";
				string simpleLogSetSql = "";

				command.Connection = this.connection;
				command.Transaction = this.transaction;

				// For new or detached rows, or an empty table, only an auto-increment key is
				// skipped. For existing rows column 0 is always skipped, because it is used in the
				// WHERE clause instead.
				int start_index = (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached || table.Rows.Count == 0) ? (dataRow.Table.Columns[0].AutoIncrement ? 1 : 0) : 1;


				bool modified = false;
				// Values longer than their column's MaxLength are cut with Utils.Substring before
				// the edit ends.
				for (int index = 0; index < collection.Count; index++)
				{
					int max_length = dataRow.Table.Columns[index].MaxLength;
					string column_name = dataRow.Table.Columns[index].ColumnName;
					if (max_length > 0 && dataRow[column_name].ToString().Length > max_length)
						dataRow[column_name] = Utils.Substring(dataRow[column_name].ToString(), max_length);
				}

				// EndEdit moves the proposed values into Current, so the comparison with Original
				// below can see the edits.
				dataRow.EndEdit();


				for (int index = start_index; index < collection.Count; index++)
				{
					if (dataRow.RowState != DataRowState.Added && dataRow.RowState != DataRowState.Detached)
					{
						// Unchanged columns are skipped, so an UPDATE sets only the columns that
						// changed.
						if (dataRow[index, DataRowVersion.Original].Equals(dataRow[index, DataRowVersion.Current]))
							continue;
					}

					if (sqlValues.Length > 0)
					{
						sqlFields += ", ";
						sqlValues += ", ";
						simpleLogSql += ", ";
					}

					if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached || table.Rows.Count == 0)
					{
						sqlFields += collection[index].ColumnName;
						sqlValues += "?";
						simpleLogSql += "'" + dataRow[index].ToString() + "'";
					}
					else if (dataRow.RowState == DataRowState.Modified || table.Rows.Count > 0)
					{
						sqlValues += collection[index].ColumnName + " = ?";
						simpleLogSql += collection[index].ColumnName + " = '" + dataRow[index].ToString() + "'";
					}

					// A null Boolean is replaced by false before it is bound.
					if (collection[index].DataType.Name == "Boolean" && dataRow[index] == DBNull.Value)
						dataRow[index] = false;

					if (collection[index].MaxLength > 255)
						command.Parameters.Add("@" + collection[index].ColumnName, OdbcType.Text).Value = dataRow[index];
					else if (collection[index].DataType.Name == "Byte[]")
						command.Parameters.Add("@" + collection[index].ColumnName, OdbcType.Image).Value = dataRow[index];
					else
					{
						// I campi della tabella sono legati a delle stringhe che non possono andare oltre una certa lunghezza
						// Controlliamo che non ci vadino.
						if (collection[index].DataType.Name == "String" && collection[index].MaxLength > 0 && dataRow[index].ToString().Length > collection[index].MaxLength)
							dataRow[index] = dataRow[index].ToString().Substring(0, collection[index].MaxLength);

						command.Parameters.AddWithValue("@" + collection[index].ColumnName, dataRow[index]);
					}

					// If no column needed writing, modified stays false and no SQL is run.
					modified = true;
				}

				if (dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached)
				{
					command.CommandText = "INSERT INTO " + table.TableName + " (" + sqlFields + ") VALUES (" + sqlValues + ")";
					simpleLogSetSql = "INSERT INTO " + table.TableName + " (" + sqlFields + ") VALUES (" + simpleLogSql + ")";
				}
				else if (dataRow.RowState == DataRowState.Modified)
				{
					// The row is found through DataFunctions.WhereIdentity with the key in column
					// 0.
					command.CommandText = "UPDATE " + table.TableName + " SET " + sqlValues + " WHERE " + DataFunctions.WhereIdentity(table.TableName, Convert.ToInt64(dataRow[0]));
					simpleLogSetSql = "UPDATE " + table.TableName + " SET " + simpleLogSql + " WHERE " + DataFunctions.WhereIdentity(table.TableName, Convert.ToInt64(dataRow[0]));
				}
				else if (table.Rows.Count == 0)
				{
					// La DataRow proviene da Select
					table.Rows.Add(dataRow);
					command.CommandText = "INSERT INTO " + table.TableName + " (" + sqlFields + ") VALUES (" + sqlValues + ")";
					simpleLogSetSql = "INSERT INTO " + table.TableName + " (" + sqlFields + ") VALUES (" + simpleLogSql + ")";
				}
				else if (table.Rows.Count > 0)
				{
					simpleLogSetSql = "UPDATE " + table.TableName + " SET " + simpleLogSql + " WHERE " + DataFunctions.WhereIdentity(table.TableName, Convert.ToInt64(dataRow[0]));
					dataRow.EndEdit();
					command.CommandText = "UPDATE " + table.TableName + " SET " + sqlValues + " WHERE " + DataFunctions.WhereIdentity(table.TableName, Convert.ToInt64(dataRow[0]));
				}

				if (modified)
				{
					command.ExecuteNonQuery();
					command.Parameters.Clear();

					// Rows in the Added or Detached state keep that state; only updated rows are
					// marked Unchanged.
					if (dataRow.RowState != DataRowState.Added && dataRow.RowState != DataRowState.Detached)
						dataRow.AcceptChanges();

					Report(start, simpleLogSetSql);
				}
			}
		}
		#endregion
		#region Provider

		public override DataBaseEngine GetDataBaseEngine()
		{
			// Reports the Access engine, matching the driver used in Open.
			return DataBaseEngine.MicrosoftAccessDAO;
		}
		#endregion
	}
}
