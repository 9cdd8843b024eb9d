using System.Collections.ObjectModel;

namespace Galnevex.Library.Data
{
	/// <summary>
	/// Podsekcja w formularzu edycji
	/// </summary>
	public class EditorSection
	{
		/// <summary>
		/// A section with a grid is a table section (see IsGrid). Fields keep insertion order, and
		/// duplicate column names are not rejected.
		/// </summary>
		private string caption;
		private Collection<EditorField> fields;
		private Grid grid;
		/// <summary>
		/// Stays false unless it is set through the grid constructor.
		/// </summary>
		private bool required;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="caption">Tytuł podsekcji</param>
		public EditorSection(string caption)
		{
			this.caption = caption;
			// Without a grid the section is a plain form section, so IsGrid is false and required
			// keeps its default of false.
			grid = null;
			fields = new Collection<EditorField>();
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="caption">Tytuł podsekcji</param>
		/// <param name="grid">Tabela združona z podsekcją</param>
		/// <param name="required">Określa, czy podsekcja jest wymagana</param>
		public EditorSection(string caption, Grid grid, bool required = false)
		{
			this.caption = caption;
			this.grid = grid;
			this.required = required;
			fields = new Collection<EditorField>();
		}

		/// <summary>
		/// Dodaje pole edycyjne
		/// </summary>
		/// <param name="editorField">Pole edycyjne</param>
		/// <returns>Pole edycyjne</returns>
		public EditorField AddDataField(EditorField editorField)
		{
			// The same instance is returned so the caller can keep configuring it. Nothing checks
			// for an existing column name, so a duplicate is added after the first one, and the
			// string indexer still finds only the first.
			fields.Add(editorField);
			return editorField;
		}

		/// <summary>
		/// Dodaje pole edycyjne
		/// </summary>
		/// <param name="caption">Caption pola</param>
		/// <param name="columnName">Kolumna w tabeli</param>
		/// <param name="editorFieldType">Typ pola</param>
		/// <param name="required">Określa, czy pole wymagane</param>
		/// <param name="maxLength">Maksymalna długość wartości</param>
		/// <param name="pattern">Maska wejścia</param>
		/// <param name="defaultValue">Wartość domyślna</param>
		/// <returns>Pole edycyjne</returns>
		public EditorField AddDataField(string caption, string columnName, EditorFieldType editorFieldType, bool required = false, int maxLength = 0, string pattern = "", object defaultValue = null)
		{
			EditorField editorField = new EditorField(caption, columnName, editorFieldType, required, maxLength, pattern, defaultValue);
			fields.Add(editorField);
			return editorField;
		}

		/// <summary>
		/// Dodaje pole edycyjne
		/// </summary>
		/// <param name="caption">Caption pola</param>
		/// <param name="columnName">Kolumna w tabeli</param>
		/// <param name="dictionary">Słownik przypisujący wartość pola</param>
		/// <param name="dictionaryField">Kolumna z wartościa w słowniku</param>
		/// <param name="editorFieldType">Typ pola</param>
		/// <param name="required">Określa, czy pole wymagane</param>
		/// <returns>Pole edycyjne</returns>
		public EditorField AddDataField(string caption, string columnName, System.Type dictionary, string dictionaryField, EditorFieldType editorFieldType = EditorFieldType.Button, bool required = false)
		{
			EditorField editorField = new EditorField(caption, columnName, dictionary, dictionaryField, editorFieldType, required);
			fields.Add(editorField);
			return editorField;
		}

		/// <summary>
		/// Dodaje pole edycyjne
		/// </summary>
		/// <param name="caption">Caption pola</param>
		/// <param name="columnName">Kolumna w tabeli</param>
		/// <param name="fieldListKey">Kolumna z kluczem do listy</param>
		/// <param name="fieldListText">Wyrażenie SQL kolumny tekstowej do listy</param>
		/// <param name="tableList">Tabela do listy</param>
		/// <param name="whereList">Warunek dla listy</param>
		/// <param name="orderByList">Sortowanie w liście</param>
		/// <param name="required">Pole jest wymagane</param> 
		/// <param name="dictionary">Słownik rozwijający wyrażenie SQL listy na wartość w polu</param>
		/// <param name="dictionaryField">Pole słownika do odczytu na odczyt w liście</param>
		/// <param name="isEditable">Określa, czy wartości w polu można wpisywać ręcznie</param>
		/// <returns>Pole edycyjne</returns>
		public EditorField AddDataField(string caption, string columnName, string fieldListKey, string fieldListText, string tableList, string whereList = "", string orderByList = "", bool required = false, System.Type dictionary = null, string dictionaryField = "", bool isEditable = false)
		{
			EditorField editorField = new EditorField(caption, columnName, fieldListKey, fieldListText, tableList, whereList, orderByList, required, dictionary, dictionaryField, isEditable);
			fields.Add(editorField);
			return editorField;
		}

		/// <summary>
		/// Dodaje pole edycyjne
		/// </summary>
		/// <param name="caption">Caption pola</param>
		/// <param name="columnName">Kolumna w tabeli</param>
		/// <param name="dataFieldListItems">Kolekcja elementów w liście</param>
		/// <param name="required">Pole jest wymagane</param>
		/// <param name="defaultValue">Wartość domyślna</param>
		/// <returns>Pole edycyjne</returns>
		public EditorField AddDataField(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool required = false, object defaultValue = null)
		{
			EditorField editorField = new EditorField(caption, columnName, dataFieldListItems, required, defaultValue);
			fields.Add(editorField);
			return editorField;
		}

		/// <summary>
		/// Dodaje pole edycyjne
		/// </summary>
		/// <param name="caption">Caption pola</param>
		/// <param name="columnName">Kolumna w tabeli</param>
		/// <param name="items">Tablica łancuchów znaków dostępnych jako wartości</param>
		/// <param name="required">Pole jest wymagane</param>
		/// <param name="defaultValue">Wartość domyślna</param>
		/// <returns>Pole edycyjne</returns>
		public EditorField AddDataField(string caption, string columnName, string[] items, bool required = false, object defaultValue = null)
		{
			EditorField editorField = new EditorField(caption, columnName, items, required, defaultValue);
			fields.Add(editorField);
			return editorField;
		}

		/// <summary>
		/// Dodaje separator
		/// </summary>
		/// <param name="caption">Caption separatora</param>
		public void AddSeparator(string caption)
		{
			// Separators go into the same list as data fields, so they count in Fields and in the
			// int indexer.
			EditorField editorField = new EditorField(caption);
			fields.Add(editorField);
		}

		/// <summary>
		/// Określa, czy pole istnieje
		/// </summary>
		/// <param name="columnName">Nazwa kolumny w tabeli</param>
		/// <returns>Wartość logiczna</returns>
		public bool Exists(string columnName)
		{
			// This is a linear search through the string indexer. It is true when at least one
			// field has exactly this column name, compared ordinally and case-sensitively.
			return this[columnName] != null;
		}

		/// <summary>
		/// Usuwa pole z listy
		/// </summary>
		/// <param name="columnName">Nazwa kolumny w tabeli</param>
		public void Delete(string columnName)
		{
			// Every field with this column name is removed, not only the first, and the remaining
			// fields keep their order. The list is rebuilt and replaced, so a collection obtained
			// earlier from Fields still holds the removed fields.
			Collection<EditorField> newFields = new Collection<EditorField>();
			foreach (EditorField editorField in fields)
			{
				if (editorField.ColumnName != columnName)
				{
					newFields.Add(editorField);
				}
			}
			// After this, Fields returns a new instance even when nothing matched.
			fields = newFields;
		}

		/// <summary>
		/// Tytuł podsekcji
		/// </summary>
		public string Caption
		{
			get
			{
				return caption;
			}
		}

		/// <summary>
		/// Określa, czy podsekcja jest wymagana
		/// </summary>
		public bool Required
		{
			get
			{
				return required;
			}
		}

		/// <summary>
		/// Lista pól
		/// </summary>
		public Collection<EditorField> Fields
		{
			get
			{
				// The live collection is returned. Items added through it skip AddDataField but
				// are still seen by both indexers.
				return fields;
			}
		}

		/// <summary>
		/// Indeksator pola
		/// </summary>
		/// <param name="columnName">Nazwa kolumny w tabeli</param>
		/// <returns>Pole edycyjne</returns>
		public EditorField this[string columnName]
		{
			get
			{
				// Returns the first match in insertion order, or null when no field has this
				// column name. The comparison is ordinal and case-sensitive.
				foreach (EditorField editorField in fields)
				{
					if (editorField.ColumnName == columnName)
					{
						return editorField;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Indeksator pola
		/// </summary>
		/// <param name="index">Indeks pola</param>
		/// <returns>Pole edycyjne</returns>
		public EditorField this[int index]
		{
			get
			{
				// An index outside 0 to Fields.Count - 1 throws ArgumentOutOfRangeException.
				return fields[index];
			}
		}

		/// <summary>
		/// Określa, czy podsekcja jest tabelą
		/// </summary>
		public bool IsGrid
		{
			get
			{
				return grid != null;
			}
		}

		/// <summary>
		/// Tabela
		/// </summary>
		public Grid Grid
		{
			get
			{
				return grid;
			}
		}
	}
}
