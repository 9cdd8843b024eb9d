using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using Galnevex.Library.Printer;
using Galnevex.Library.WebServices;

namespace Galnevex.Library.Data
{
	/// <summary>
	/// Tabela
	/// </summary>
	public class Grid : View
	{
		GridColumns gridColumns;
		bool sortLocked;
		bool hideUnusedColumns;
		GridSums gridSums;
		bool attachments;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public Grid()
		{
			// The collections must exist before the virtual Create call below, because a derived
			// Create adds columns and sums to them.
			gridColumns = new GridColumns { Name = Name };
			gridSums = new GridSums();
			sortLocked = false;
			hideUnusedColumns = false;
			attachments = false;

			// Virtual call from the constructor: an override runs before the derived class's own
			// constructor body, so it cannot rely on fields set there.
			Create();

			AddPrintSeparator();
			AddPrint("Aktualny widok tabeli", CreatePrint, true);
		}

		/// <summary>
		/// Funkcja tworzenia logiki widoku
		/// </summary>
		protected virtual void Create()
		{
		}

		/// <summary>
		/// Metoda dodająca kolumnę w tabeli
		/// </summary>
		/// <param name="columnName">Nazwa kolumny</param>
		public virtual void AddColumn(string columnName)
		{
			// A name-only column is also registered as a detail of type Hidden, with both detail
			// flags false.
			gridColumns.Add(new GridColumn(columnName));
			AddDetail(columnName, columnName, GridColumnType.Hidden, false, false);
		}

		/// <summary>
		/// Metoda dodająca kolumnę w tabeli
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="gridColumnType">Typ kolumny</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public virtual void AddColumn(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			gridColumns.Add(new GridColumn(caption, columnName, gridColumnType, visibleDesktop, widthDesktop, visibleCompact, widthCompact));
			AddDetail(caption, columnName, gridColumnType, true, true);
		}

		/// <summary>
		/// Metoda dodająca kolumnę w tabeli
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="joinTableName">Nazwa tabeli łączonej</param>
		/// <param name="gridColumnType">Typ kolumny</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">>Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public virtual void AddColumn(string caption, string columnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			gridColumns.Add(new GridColumn(caption, columnName, joinTableName, gridColumnType, visibleDesktop, widthDesktop, visibleCompact, widthCompact));
			AddDetail(caption, columnName, joinTableName, gridColumnType, true, true);
		}

		/// <summary>
		/// Metoda dodająca kolumnę w tabeli
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="joinColumnName">Nazwa kolumny złączenia</param>
		/// <param name="joinTableName">Nazwa tabeli łączonej</param>
		/// <param name="gridColumnType">Typ kolumny</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">>Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public virtual void AddColumn(string caption, string columnName, string joinColumnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			gridColumns.Add(new GridColumn(caption, columnName, joinColumnName, joinTableName, gridColumnType, visibleDesktop, widthDesktop, visibleCompact, widthCompact));
			AddDetail(caption, columnName, joinTableName, gridColumnType, true, true);
		}

		/// <summary>
		/// Metoda dodająca kolumnę w tabeli
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="sql">Wyrażenie SQL dla wartości kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="gridColumnType">Typ kolumny</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">>Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public virtual void AddColumn(int a, string caption, string sql, string columnName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			gridColumns.Add(new GridColumn(0, caption, sql, columnName, gridColumnType, visibleDesktop, widthDesktop, visibleCompact, widthCompact));
			AddDetail(0, caption, sql, columnName, gridColumnType, true, true);
		}

		/// <summary>
		/// Metoda dodająca kolumnę w tabeli
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="dataFieldListItems">Lista wartości w liście rozwijanej</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">>Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public virtual void AddColumn(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			gridColumns.Add(new GridColumn(caption, columnName, dataFieldListItems, visibleDesktop, widthDesktop, visibleCompact, widthCompact));
			AddDetail(caption, columnName, dataFieldListItems, true, true);
		}

		/// <summary>
		/// Metoda ustawiająca domyślne, widoczne kolumny
		/// </summary>
		/// <param name="columns">Łańcuch znaków zawierający nazwy kolumn oddzielone przecinkami</param>
		public virtual void SetDefaultVisible(string columns)
		{
			// Hides every column, then shows those named in the comma-separated list; names are
			// trimmed and unknown ones are ignored.
			gridColumns.SetDefaultVisible(columns);
		}

		/// <summary>
		/// Metoda określająca sumę w kolumnie
		/// </summary>
		/// <param name="caption">Caption sumy</param>
		/// <param name="columnName">Nazwa kolumny w tabeli</param>
		/// <param name="postFix">Wyrażenie SQL do dodania do nazwy kolumny</param>
		/// <param name="where">Warunek filtrowania</param>
		public virtual void AddSum(string caption, string columnName, string postFix = "", string where = "")
		{
			gridSums.Add(new GridSum(caption, columnName, postFix, where));
		}

		/// <summary>
		/// Metoda umożliwiająca manipulację kolorem tła we wierszu tabeli w zależności od wartości kolumn tabeli w wierszu
		/// </summary>
		/// <param name="dataRow">Wiersz danych do sprawdzenia</param>
		/// <param name="backColor">Kolor tła</param>
		/// <param name="foreColor">Kolor napisu</param>
		public virtual void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
		{
			// The default sets no colours; an override decides them per row.
			backColor = "";
			foreColor = "";
		}

		/// <summary>
		/// Metoda tworząca tablicę danych na potrzeby eksportu danych z tabeli
		/// </summary>
		/// <param name="tableName">Nazwa tabeli</param>
		/// <returns>Tabela danych</returns>
		public virtual DataTable CreateDataTable(string tableName)
		{
			return gridColumns.CreateDataTable(tableName);
		}

		/// <summary>
		/// Metoda otwierająca tablicę danych
		/// </summary>
		public override void Open()
		{
			// Source precedence: XML file, then stream, then a query built from the columns when
			// SQL is empty, then the custom SQL.
			if (FileName.Length > 0)
			{
				DataSet dataSet = new DataSet();
				dataSet.ReadXml(FileName);
				// The file must contain a table named TableName, otherwise DataTable ends up null.
				DataTable = dataSet.Tables[TableName];
			}
			else if (Stream != null)
			{
				// The schema comes from the grid columns first, so an empty stream still gives a
				// table with every column; Merge then adds the stored rows.
				DataTable = new DataTable(TableName);
				foreach (GridColumn gridColumn in GridColumns)
				{
					DataTable.Columns.Add(gridColumn.ColumnName);
				}

				if (Stream.Length > 0)
				{
					Stream.Position = 0;
					DataSet dataSet = new DataSet();
					Stream.Position = 0;
					dataSet.ReadXml(Stream);
					if (dataSet.Tables[TableName] != null)
					{
						DataTable.Merge(dataSet.Tables[TableName]);
					}
				}

			}
			else if (SQL.Length == 0)
			{
				// The identity column always comes first so each row carries its key.
				string columns = TableName + "." + DataFunctions.Identity(TableName);
				string join = TableName;

				// Example for table T with plain column NAME and a join on table C: columns
				// becomes "T.<identity>, T.NAME, C.<column> AS <alias>" and join becomes "T LEFT
				// OUTER JOIN C ON C.<identity> = T.<join column>".
				foreach (GridColumn gridColumn in gridColumns)
				{
					if (gridColumn.SQL.Length > 0)
					{
						// Computed columns are parenthesised and always aliased.
						columns = columns + ", (" + gridColumn.SQL + ") AS " + gridColumn.AliasName;
					}
					else if (gridColumn.IsJoinTable)
					{
						columns = columns + ", " + gridColumn.JoinTableName + "." + gridColumn.ColumnName + " AS " + gridColumn.AliasName;
						// LEFT OUTER JOIN keeps rows without a match; their joined values come
						// back null.
						join = join + " LEFT OUTER JOIN " + gridColumn.JoinTableName + " ON " + gridColumn.JoinTableName + "." + DataFunctions.Identity(gridColumn.JoinTableName) + " = " + TableName + "." + gridColumn.JoinColumnName + " ";
					}
					else
					{
						columns = columns + ", " + TableName + "." + gridColumn.ColumnName + "";
					}
				}

				if (SortColumn.Length == 0)
				{
					DataTable = DataBase.Select(columns, join, Where);
				}
				else
				{
					string columnName;
					// Looked up by alias; a known column is sorted by its qualified name, a
					// computed one by its alias.
					if (GridColumns[SortColumn] != null)
					{
						if (GridColumns[SortColumn].SQL != null && GridColumns[SortColumn].SQL != "")
						{
							columnName = SortColumn;
						}
						else if (GridColumns[SortColumn].IsJoinTable)
						{
							columnName = GridColumns[SortColumn].JoinTableName + "." + GridColumns[SortColumn].ColumnName;
						}
						else
						{
							columnName = TableName + "." + GridColumns[SortColumn].ColumnName;
						}
					}
					else if (IsColumnIdentifier(SortColumn))
					{
						columnName = SortColumn;
					}
					else
					{
						// An unusable sort name falls back to an unordered query instead of
						// failing.
						columnName = "";
					}

					if (columnName.Length == 0)
					{
						DataTable = DataBase.Select(columns, join, Where);
					}
					else if (SortDescending)
					{
						// The identity is the tie-breaker for descending order; for TableName
						// "_USER" this appends "ID__USER DESC".
						DataTable = DataBase.Select(columns, join, Where, columnName + " DESC, ID_" + TableName + " DESC");
					}
					else
					{
						DataTable = DataBase.Select(columns, join, Where, columnName);
					}
				}

				// Sums reuse the same join and filter so the totals match the rows. They are
				// recalculated only for the generated query, not for file, stream or custom SQL.
				gridSums.TableName = join;
				gridSums.Where = Where;
				gridSums.Calculate();
			}
			else
			{
				// The filter is appended verbatim after WHERE, so SQL must end where a WHERE
				// clause may follow.
				string sql = SQL;
				if (Where != "")
				{
					sql = sql + " WHERE " + Where;
				}

				DataTable = DataBase.Select(sql);
			}

			// Visibility is settled before AfterOpen and OnOpen so their handlers see the final
			// column set.
			HideColumns();
			AfterOpen();
			if (OnOpen != null)
			{
				OnOpen();
			}
		}

		/// <summary>
		/// Accepts only letters, digits, '_' and '.'; an empty string returns true.
		/// </summary>
		private static bool IsColumnIdentifier(string name)
		{
			foreach (char c in name)
			{
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '.')
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Funkcja ukrywająca nie używane kolumny
		/// </summary>
		protected void HideColumns()
		{
			if (HideUnusedColumns)
			{
				foreach (GridColumn gridColumn in GridColumns)
				{
					// All columns are hidden first. A column is shown once any row holds a
					// non-empty value for it, and a Boolean column only when that value is true.
					// Every AliasName must exist in DataTable.
					gridColumn.Visible = false;
				}

				foreach (DataRow dataRow in DataTable.Rows)
				{
					foreach (GridColumn gridColumn in GridColumns)
					{
						if
						(
							!gridColumn.Visible &&
							dataRow[gridColumn.AliasName] != null &&
							dataRow[gridColumn.AliasName].ToString() != "" &&
							(
								gridColumn.GridColumnType != GridColumnType.Boolean ||
								gridColumn.GridColumnType == GridColumnType.Boolean && Utils.ToBool(dataRow[gridColumn.AliasName])
							)
						)
						{
							gridColumn.Visible = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Przelicza sumy zaznaczonych wierszy
		/// </summary>
		protected override void SelectionChanged()
		{
			// Sums for the selected rows are recalculated on every selection change.
			gridSums.CalculateSelected(SelectedRows);
		}

		/// <summary>
		/// Metoda ładowania ustawień tabeli
		/// </summary>
		public override void LoadSettings()
		{
			base.LoadSettings();
			// Stored display indices are applied first, then the columns are re-sorted by them.
			gridColumns.LoadSettings();
			gridColumns.SortColumns();
		}

		/// <summary>
		/// Metoda zapisywania ustawień tabeli
		/// </summary>
		public override void SaveSettings()
		{
			base.SaveSettings();
			gridColumns.SaveSettings();
			Settings.Post();
		}

		/// <summary>
		/// Kolumny w tabeli (sortowane za każdym razem w celu uzyskania właściwej kolejności kolumn)
		/// </summary>
		public GridColumns GridColumns
		{
			get
			{
				// Sorted on every access, so iteration always follows the current DisplayIndex
				// values.
				gridColumns.SortColumns();
				return gridColumns;
			}
		}

		/// <summary>
		/// Indeksator kolumny w tabeli
		/// </summary>
		/// <param name="aliasName">Alias kolumny w tabeli</param>
		/// <returns>Kolumna w tabeli</returns>
		public GridColumn this[string aliasName]
		{
			get
			{
				return gridColumns[aliasName];
			}
		}

		/// <summary>
		/// Indeksator wartości w tabeli
		/// </summary>
		/// <param name="rowIndex">Indeks wiersza</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <returns>Wartość w tabeli</returns>
		public string this[int rowIndex, string columnName]
		{
			get
			{
				// A DBNull value also yields "" because its ToString is empty.
				object o = DataTable.Rows[rowIndex][columnName];
				if (o != null)
				{
					return o.ToString();
				}

				return "";
			}
		}

		/// <summary>
		/// Kolumna sortowania
		/// </summary>
		public string SortColumn
		{
			get
			{
				return gridColumns.SortColumn;
			}
			set
			{
				gridColumns.SortColumn = value;
			}
		}

		/// <summary>
		/// Kierunek sotrowania
		/// </summary>
		public bool SortDescending
		{
			get
			{
				return gridColumns.SortDescending;
			}
			set
			{
				gridColumns.SortDescending = value;
			}
		}

		/// <summary>
		/// Określa, czy zablokować zmianę kolejności sortowania
		/// </summary>
		public bool SortLocked
		{
			get
			{
				return sortLocked;
			}

			set
			{
				sortLocked = value;
			}
		}

		/// <summary>
		/// Określa, czy ukryć nie używane kolumny w tabeli
		/// </summary>
		public bool HideUnusedColumns
		{
			get
			{
				return hideUnusedColumns;
			}

			set
			{
				hideUnusedColumns = value;
			}
		}

		/// <summary>
		/// Wsokość nagłówka w tabeli
		/// </summary>
		public double HeaderHeight
		{
			get
			{
				return gridColumns.HeaderHeight;
			}

			set
			{
				gridColumns.HeaderHeight = value;
			}
		}

		/// <summary>
		/// Kolekcja sum 
		/// </summary>
		public GridSums GridSums
		{
			get
			{
				return gridSums;
			}
		}

		/// <summary>
		/// Określa, czy dodać przycisk do atachmentów w tabeli
		/// </summary>
		public bool Attachments
		{
			get
			{
				return attachments;
			}

			set
			{
				attachments = value;
			}
		}

		/// <summary>
		/// Podtytuł z wartościami kolumn rekordu nadrzędnego wstawionymi w miejsce znaczników @kolumna
		/// </summary>
		public override string SubTitle
		{
			get
			{
				string subTitle = base.SubTitle;

				// Without a master table and a positive FilterId the result is empty, even if the
				// base subtitle is not.
				if (MasterTableName != null && MasterTableName != "" && FilterId > 0)
				{
					DataRow dataRow = DataBase.TopSelect("*", MasterTableName, DataFunctions.WhereIdentity(MasterTableName, FilterId));
					foreach (DataColumn dataColumn in dataRow.Table.Columns)
					{
						// Each "@COLUMN" marker takes the master row's value; e.g. "Invoices
						// @NUMBER" with NUMBER 12 becomes "Invoices 12".
						subTitle = subTitle.Replace("@" + dataColumn.ColumnName, dataRow[dataColumn.ColumnName].ToString());
					}

					return subTitle;
				}

				return "";
			}
		}

		/// <summary>
		/// Metoda tworząca PDF-a z raportem z tabeli
		/// </summary>
		/// <param name="printManager">Manager druku</param>
		public override void CreatePrint(PrintManager printManager)
		{
			PrintFunctions printFunctions = CreatePrintFunctions(printManager);
			printManager.Title = Title;

			// Widths are converted to percentages of the visible total; visible widths 100 and 300
			// print as 25 and 75.
			double sum = 0;
			foreach (GridColumn gridColumn in GridColumns)
			{
				if (gridColumn.Visible)
				{
					sum = sum + gridColumn.Width;
				}
			}

			PrintTable colTable = printFunctions.Table();
			colTable.NewRow();
			foreach (GridColumn gridColumn in GridColumns)
			{
				if (gridColumn.Visible)
				{
					colTable.Add(printFunctions.Text(gridColumn.Caption, (float)(gridColumn.Width * 100 / sum), (float)0.5, TextAlignment.Center, TextStyle.Bold, 9), printFunctions.Fill);
				}
			}

			colTable.Close();

			PrintTable detTable = printFunctions.Table();
			foreach (DataRow dataRow in DataTable.Rows)
			{
				detTable.NewRow();
				foreach (GridColumn gridColumn in GridColumns)
				{
					if (gridColumn.Visible)
					{
						if (gridColumn.IsNumeric)
						{
							detTable.Add(printFunctions.Text(RowValueAsString(dataRow, gridColumn.AliasName), (float)(gridColumn.Width * 100 / sum), (float)0.5, TextAlignment.Right, TextStyle.Normal, 9));
						}
						else
						{
							detTable.Add(printFunctions.Text(RowValueAsString(dataRow, gridColumn.AliasName), (float)(gridColumn.Width * 100 / sum), (float)0.5, TextAlignment.Left, TextStyle.Normal, 9));
						}
					}
				}
			}

			detTable.Close();

			PrintTable sumTable = null;

			// The sums table is built only when sums exist. It has two 25 percent columns: the
			// caption, and the value with its unit, if any.
			if (GridSums.Count > 0)
			{
				sumTable = printFunctions.Table();
				sumTable.NewRow();
				sumTable.Add(printFunctions.Text("Nazwa kolumny", 25, (float)0.5, TextAlignment.Center, TextStyle.Bold, 9), printFunctions.Fill);
				sumTable.Add(printFunctions.Text("Suma wartości", 25, (float)0.5, TextAlignment.Center, TextStyle.Bold, 9), printFunctions.Fill);
				foreach (GridSum gridSum in GridSums)
				{
					sumTable.NewRow();
					sumTable.Add(printFunctions.Text(gridSum.Caption, 25, (float)0.5, TextAlignment.Left, TextStyle.Normal, 9));
					if (gridSum.Unit != "")
					{
						sumTable.Add(printFunctions.Text(Utils.ToCurrencyString(gridSum.Value) + " " + gridSum.Unit, 25, (float)0.5, TextAlignment.Right, TextStyle.Normal, 9));
					}
					else
					{
						sumTable.Add(printFunctions.Text(Utils.ToCurrencyString(gridSum.Value), 25, (float)0.5, TextAlignment.Right, TextStyle.Normal, 9));
					}
				}

				sumTable.Close();
			}

			if(SubTitle != "")
			{
				printManager.AddHeader(printFunctions.HeaderLarge(Title + " - " + SubTitle, 100));
			} else
			{
				printManager.AddHeader(printFunctions.HeaderLarge(Title, 100));
			}

			// The company line is printed only when the company name is set; the address parts may
			// be empty.
			if (Settings.ReadString("DaneFirmy", "Nazwa", "") != "")
			{
				printManager.AddHeader(printFunctions.HeaderSmall(Settings.ReadString("DaneFirmy", "Nazwa", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + " " + Settings.ReadString("DaneFirmy", "KodPocztowy", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100));
			}

			printManager.AddHeader(printFunctions.Space());
			// Column captions go into the header, the rows into the body.
			printManager.AddHeader(colTable);
			printManager.Add(detTable);

			if (sumTable != null)
			{
				printManager.Add(printFunctions.Space());
				printManager.Add(sumTable);
			}
		}
	}
}
