using System.Collections.ObjectModel;
using Galnevex.Library.Printer;

namespace Galnevex.Library.Data
{
	/// <summary>
	/// Kolumna w tabeli
	/// </summary>
	public class GridColumn
	{
		/// <summary>
		/// Widths are computed from the caption once, in the constructor. Changing Caption later
		/// does not recompute them.
		/// </summary>
		private string caption;
		private string columnName;
		private string joinTableName;     
		private string joinColumnName;     
		private string sql;
		private GridColumnType gridColumnType;
		private bool visibleDesktop;
		private bool visibleCompact;
		private double widthDesktop;
		private double widthCompact;
		private int displayIndex;     
		private Collection<DataFieldListItem> dataFieldListItems;
		/// <summary>
		/// SetWidths creates this lazily, only when a width has to be measured, and it is then kept
		/// for the lifetime of the column.
		/// </summary>
		Printer.Printer printer;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="columnName">Nazwa kolumny</param>
		public GridColumn(string columnName)
		{
			// The caption defaults to the column name in brackets, e.g. "Id" gives "[Id]", and the
			// column is hidden in both views.
			caption = "[" + columnName + "]";
			this.columnName = columnName;
			sql = "";
			joinTableName = "";
			joinColumnName = "";
			gridColumnType = GridColumnType.Hidden;
			visibleDesktop = false;
			visibleCompact = false;
			displayIndex = 0;
			// Both width fields are still 0 here, so both widths are measured from the bracketed
			// caption.
			SetWidths(widthDesktop, widthCompact);
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="gridColumnType">Typ kolumny</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public GridColumn(string caption, string columnName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			this.caption = caption;
			this.columnName = columnName;
			sql = "";
			joinTableName = "";
			joinColumnName = "";
			this.gridColumnType = gridColumnType;
			this.visibleDesktop = visibleDesktop;
			this.visibleCompact = visibleCompact;
			displayIndex = 0;
			SetWidths(widthDesktop, widthCompact);
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="joinTableName">Nazwa łączonej tabeli</param>
		/// <param name="gridColumnType">Typ kolumny</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public GridColumn(string caption, string columnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			this.caption = caption;
			this.columnName = columnName;
			sql = "";
			this.joinTableName = joinTableName;
			// The key column of the joined table is derived from the table name by
			// DataFunctions.Identity rather than passed in.
			joinColumnName = DataFunctions.Identity(joinTableName);
			this.gridColumnType = gridColumnType;
			this.visibleDesktop = visibleDesktop;
			this.visibleCompact = visibleCompact;
			displayIndex = 0;
			SetWidths(widthDesktop, widthCompact);
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="joinColumnName">Nazwa kolumny głównej w łączonej tabeli</param>
		/// <param name="joinTableName">Nazwa łączonej tabeli</param>
		/// <param name="gridColumnType">Typ kolumny</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public GridColumn(string caption, string columnName, string joinColumnName, string joinTableName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			this.caption = caption;
			this.columnName = columnName;
			sql = "";
			this.joinColumnName = joinColumnName;
			this.joinTableName = joinTableName;
			this.gridColumnType = gridColumnType;
			this.visibleDesktop = visibleDesktop;
			this.visibleCompact = visibleCompact;
			displayIndex = 0;
			SetWidths(widthDesktop, widthCompact);
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="sql">Wyrażenie SQL dla wartości kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="gridColumnType">Typ kolumny</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">>Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public GridColumn(int a, string caption, string sql, string columnName, GridColumnType gridColumnType = GridColumnType.Text, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			this.caption = caption;
			this.columnName = columnName;
			this.sql = sql;
			joinTableName = "";
			joinColumnName = "";
			this.gridColumnType = gridColumnType;
			this.visibleDesktop = visibleDesktop;
			this.visibleCompact = visibleCompact;
			displayIndex = 0;
			SetWidths(widthDesktop, widthCompact);
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="caption">Caption kolumny</param>
		/// <param name="columnName">Nazwa kolumny</param>
		/// <param name="dataFieldListItems">Lista wartości w liście rozwijanej</param>
		/// <param name="visibleDesktop">Określa, czy wartość jest widoczna w desktopowym widoku tabeli</param>
		/// <param name="widthDesktop">Szerokość kolumny w desktopowym widoku tabeli</param>
		/// <param name="visibleCompact">Określa, czy wartość jest widoczna w szczupłym widoku tabeli</param>
		/// <param name="widthCompact">Szerokość kolumny w szczupłym widoku tabeli</param>
		public GridColumn(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool visibleDesktop = true, double widthDesktop = 0, bool visibleCompact = true, double widthCompact = 0)
		{
			this.caption = caption;
			this.columnName = columnName;
			sql = "";
			joinTableName = "";
			// This overload always produces a List column, whatever the caller intends.
			this.gridColumnType = GridColumnType.List;
			this.dataFieldListItems = dataFieldListItems;
			this.visibleDesktop = visibleDesktop;
			this.visibleCompact = visibleCompact;
			displayIndex = 0;
			SetWidths(widthDesktop, widthCompact);
		}

		/// <summary>
		/// Caption and gridColumnType must be assigned before this runs, because the width is
		/// measured from the caption and doubled for LongText. A width passed as 0 is measured, and
		/// a positive one is kept as given.
		/// </summary>
		private void SetWidths(double widthDesktop, double widthCompact)
		{
			// For a few known captions a sample value replaces the header text, so the column fits
			// typical content rather than the title. NIP and Telefon must match exactly, while any
			// caption containing Miejscowość qualifies. Caption must not be null, or IndexOf
			// throws.
			string text = caption;
			if (text == "NIP")
			{
				text = "PL-1234567890";
			}
			else if (text == "Telefon")
			{
				text = "+48 (0-12) 345-67-89";
			}
			else if (text.IndexOf("Miejscowość") >= 0)
			{
				text = "Wierzchosławiczki";
			}

			// The printer is needed only for measuring, so it is created only when one of the
			// widths was passed as 0.
			if (widthDesktop == 0 || widthCompact == 0)
			{
				if (printer == null)
				{
					printer = new Printer.Printer(100, 100);
					// All measured widths use font size 9.
					printer.FontSize = 9;
				}
			}

			if (widthDesktop > 0)
			{
				this.widthDesktop = widthDesktop;
			}
			else
			{
				this.widthDesktop = printer.TextWidth(text, 320);

				if (gridColumnType == GridColumnType.LongText)
				{
					// Long text gets twice the measured width before padding is added.
					this.widthDesktop = this.widthDesktop * 2;
				}

				// Padding of 16 is added after any doubling. A measured width of 50 becomes 66, or
				// 116 for LongText.
				this.widthDesktop = this.widthDesktop + 16;
			}

			if (widthCompact > 0)
			{
				this.widthCompact = widthCompact;
			}
			else
			{
				this.widthCompact = printer.TextWidth(text, 320);

				if (gridColumnType == GridColumnType.LongText)
				{
					this.widthCompact = this.widthCompact * 2;
				}

				this.widthCompact = this.widthCompact + 16;
			}

			// Both widths are truncated toward zero, including ones passed in, e.g. 120.7 becomes
			// 120.
			this.widthCompact = (int)this.widthCompact;
			this.widthDesktop = (int)this.widthDesktop;
		}

		/// <summary>
		/// Caption kolumny 
		/// </summary>
		public string Caption
		{
			get
			{
				return caption;
			}

			set
			{
				caption = value;
			}
		}

		/// <summary>
		/// Nazwa kolumny
		/// </summary>
		public string ColumnName
		{
			get
			{
				return columnName;
			}
		}

		/// <summary>
		/// Nazwa głównej kolumny w tabeli złączonej
		/// </summary>
		public string JoinColumnName
		{
			get
			{
				return joinColumnName;
			}
		}

		/// <summary>
		/// Nazwa tabeli złączonej
		/// </summary>
		public string JoinTableName
		{
			get
			{
				return joinTableName;
			}
		}

		/// <summary>
		/// Wyrażenie SQL dla kolumny
		/// </summary>
		public string SQL
		{
			get
			{
				return sql;
			}
		}

		/// <summary>
		/// Alias kolumny
		/// </summary>
		public string AliasName
		{
			get
			{
				if (IsJoinTable)
				{
					// Joined columns are aliased with the table name as a prefix, e.g. table
					// "Klient" and column "Nazwa" give "Klient_Nazwa".
					return JoinTableName + "_" + columnName;
				}
				else
				{
					return DataFunctions.FieldName(columnName);
				}
			}
		}

		/// <summary>
		/// Określa, czy to kolumna łączona
		/// </summary>
		public bool IsJoinTable
		{
			get
			{
				// Null and empty both mean there is no join.
				return joinTableName != null && joinTableName.Length > 0;
			}
		}

		/// <summary>
		/// Typ kolumny
		/// </summary>
		public GridColumnType GridColumnType
		{
			get
			{
				return gridColumnType;
			}
		}

		/// <summary>
		/// Określa, czy kolumna jest widoczna
		/// </summary>
		public bool Visible
		{
			get
			{
				// Visible and Width read and write only the desktop values. The compact values are
				// fixed by the constructor.
				return visibleDesktop;
			}

			set
			{
				visibleDesktop = value;
			}
		}

		/// <summary>
		/// Szerokość kolumny w pikselach
		/// </summary>
		public double Width
		{
			get
			{
				return widthDesktop;
			}

			set
			{
				// A width set here is neither padded nor truncated, unlike the constructor path.
				widthDesktop = value;
			}
		}

		/// <summary>
		/// Numer indeksu wyświetlania
		/// </summary>
		public int DisplayIndex
		{
			get
			{
				return displayIndex;
			}

			set
			{
				displayIndex = value;
			}
		}

		/// <summary>
		/// Lista wartości w liście rozwijanej
		/// </summary>
		public Collection<DataFieldListItem> DataFieldListItems
		{
			get
			{
				return dataFieldListItems;
			}

			set
			{
				dataFieldListItems = value;
			}
		}

		/// <summary>
		/// Określa, czy kolumna ma typ numeryczny
		/// </summary>
		public bool IsNumeric
		{
			get
			{
				// Integer, Currency and every Float variant count as numeric. Any other type,
				// including Text, List and Hidden, returns false.
				return
					gridColumnType == GridColumnType.Integer ||
					gridColumnType == GridColumnType.Float ||
					gridColumnType == GridColumnType.Currency ||
					gridColumnType == GridColumnType.Float0 ||
					gridColumnType == GridColumnType.Float1 ||
					gridColumnType == GridColumnType.Float2 ||
					gridColumnType == GridColumnType.Float3 ||
					gridColumnType == GridColumnType.Float4 ||
					gridColumnType == GridColumnType.Float5 ||
					gridColumnType == GridColumnType.Float6 ||
					gridColumnType == GridColumnType.Float7 ||
					gridColumnType == GridColumnType.Float8 ||
					gridColumnType == GridColumnType.Float9;
			}
		}

		/// <summary>
		/// Określa, czy kolumna ma typ daty lub teumu
		/// </summary>
		public bool IsDateOrTime
		{
			get
			{
				return
					gridColumnType == GridColumnType.Date ||
					gridColumnType == GridColumnType.Time ||
					gridColumnType == GridColumnType.DateTime;
			}
		}
	}
}
