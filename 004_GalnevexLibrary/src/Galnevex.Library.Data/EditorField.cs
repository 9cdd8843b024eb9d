using System;
using System.IO;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Pole formularza dialogu.
    /// </summary>
    public class EditorField
    {
        private string caption;
        private string columnName;
        private EditorFieldType editorFieldType;
        private bool required;
        private object defaultValue;
        private object value;
        private bool enabled;
        private string fieldListKey;
        private string fieldListText;
        private string tableList;
        private string whereList;
        private string orderByList;
        private bool isEditable;
        private Type dictionary;
        private string dictionaryField;
        private int maxLength;
        private string pattern;
        private EditorFieldChanged editorFieldValueChanged;
        private EditorFieldChanged editorFieldEnabledChanged;
        private Collection<DataFieldListItem> dataFieldListItems;
        private bool isSeparator;
        private bool lockNotify;

        /// <summary>
        /// Tworzy pole separatora.
        /// </summary>
        /// <param name="caption">Etykieta separatora</param>
        public EditorField(string caption)
        {
            // Separators have no column name, and Editor skips fields whose ColumnName is null.
            this.caption = caption;
            this.isSeparator = true;
            this.LockNotify = false;
            this.enabled = true;
            this.pattern = "";
        }

        /// <summary>
        /// Tworzy pole. Przy zapisie wartość pola w edytorze jest zapisywana do kolumny tabeli.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny.</param>
        /// <param name="editorFieldType">Typ edytora (pola).</param>
        /// <param name="required">Wymagana wartość pola.</param>
        /// <param name="maxLength">Maksymalna ilość znaków.</param>
        /// <param name="pattern">Wyrażenie regularne weryfikujące wpisaną wartość pola.</param>
        /// <param name="defaultValue">Początkowa wartość pola.</param>
        public EditorField(string caption, string columnName, EditorFieldType editorFieldType, bool required = false, int maxLength = 0, string pattern = "", object defaultValue = null)
        {
            this.caption = caption;
            this.columnName = columnName;
            this.editorFieldType = editorFieldType;
            this.required = required;
            // The default becomes the initial value. The DefaultValue property stays null unless
            // it is set separately.
            this.value = defaultValue;
            this.isSeparator = false;
            this.LockNotify = false;
            this.enabled = true;
            // A value of 0 means no length limit, since Validate checks only values above zero.
            this.maxLength = maxLength;
            this.pattern = pattern;
        }

        /// <summary>
        /// Tworzy pole używane do wartości z dialogu.
        /// </summary>
        /// <param name="caption">Etykieta przycisku otwierającego dialog słownika.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="dictionary">Dialog słownika wyboru.</param>
        /// <param name="dictionaryField">Pole słownika zapisywane do kolumny w tabeli.</param>
        /// <param name="editorFieldType">Sposób wyświetlania pola.</param>
        /// <param name="required">Wartość pola obowiązkowa do uzupełnienia.</param>
        public EditorField(string caption, string columnName, Type dictionary, string dictionaryField, EditorFieldType editorFieldType = EditorFieldType.Button, bool required = false)
        {
            this.caption = caption;
            this.columnName = columnName;
            this.editorFieldType = editorFieldType;
            this.required = required;
            this.value = null;
            this.dictionary = dictionary;
            this.dictionaryField = dictionaryField;
            this.isSeparator = false;
            this.LockNotify = false;
            this.enabled = true;
            this.pattern = "";
        }

        /// <summary>
        /// Tworzy pole używane do wartości z listy rozwijanej pobieranej z bazy danych.
        /// </summary>
        /// <param name="caption">Nazwa pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="fieldListKey">Kolumna z kluczem pobierana z bazy danych do listy rozwijanej.</param>
        /// <param name="fieldListText">Kolumna/y z wartościami wyświetlanymi pobieranymi z bazy danych do listy rozwijanej.</param>
        /// <param name="tableList">Tabela z wierszami listy rozwijanej.</param>
        /// <param name="whereList">Warunek where pobierania wierszy do listy rozwijanej.</param>
        /// <param name="orderByList">Warunek ORDER BY pobierania wierszy do listy rozwijanej.</param>
        /// <param name="required">Wartość pola musi być wypełniona.</param>
        /// <param name="dictionary">Słownik edycji.</param>
        /// <param name="dictionaryField">Pole słownika.</param>
        /// <param name="isEditable">Jeżeli true, wartość pola można wpisywać ręcznie.</param>
        public EditorField(string caption, string columnName, string fieldListKey, string fieldListText, string tableList, string whereList = "", string orderByList = "", bool required = false, Type dictionary = null, string dictionaryField = "", bool isEditable = false)
        {
            this.caption = caption;
            this.columnName = columnName;
            this.editorFieldType = EditorFieldType.List;
            this.required = required;
            this.fieldListKey = fieldListKey;
            this.fieldListText = fieldListText;
            this.tableList = tableList;
            this.whereList = whereList;
            // Without an explicit ORDER BY, the list is sorted by its display columns.
            if (orderByList == "")
            {
                this.orderByList = fieldListText;
            }
            else
            {
                this.orderByList = orderByList;
            }
            this.dictionary = dictionary;
            this.dictionaryField = dictionaryField;
            this.isEditable = isEditable;
            this.isSeparator = false;
            this.LockNotify = false;
            this.enabled = true;
            this.pattern = "";
        }

        /// <summary>
        /// Tworzy pole używane do wartości z listy rozwijanej z konkretnymi wpisami.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="dataFieldListItems">Lista wpisów do listy rozwijanej.</param>
        /// <param name="required">Opcjonalny, jeżeli true, pole obowiązkowe w edytorze.</param>
        /// <param name="defaultValue">Opcjonalna wartość ustawiana na początku edycji wartości pola. To jest TYLKO wartość domyślna, niemodyfikowana podczas edycji.</param>
        public EditorField(string caption, string columnName, Collection<DataFieldListItem> dataFieldListItems, bool required = false, object defaultValue = null)
        {
            this.caption = caption;
            this.columnName = columnName;
            this.editorFieldType = EditorFieldType.List;
            this.required = required;
            this.value = defaultValue;
            this.dataFieldListItems = dataFieldListItems;
            this.isSeparator = false;
            this.LockNotify = false;
            this.enabled = true;
            this.pattern = "";
        }

        /// <summary>
        /// Tworzy pole używane do wartości z listy rozwijanej z konkretnymi wpisami.
        /// </summary>
        /// <param name="caption">Etykieta pola w edytorze.</param>
        /// <param name="columnName">Nazwa kolumny w tabeli.</param>
        /// <param name="items">Lista elementów; każdy jest jednocześnie kluczem i wyświetlaną wartością.</param>
        /// <param name="required">Opcjonalny, jeżeli true, pole obowiązkowe w edytorze.</param>
        /// <param name="defaultValue">Opcjonalna wartość ustawiana na początku edycji wartości pola. To jest TYLKO wartość domyślna, niemodyfikowana podczas edycji.</param>
        public EditorField(string caption, string columnName, string[] items, bool required = false, object defaultValue = null)
        {
            this.caption = caption;
            this.columnName = columnName;
            this.editorFieldType = EditorFieldType.List;
            this.required = required;
            this.value = defaultValue;

            dataFieldListItems = new Collection<DataFieldListItem>();
            foreach (string item in items)
            {
                dataFieldListItems.Add(new DataFieldListItem(item, item));
            }
            this.isSeparator = false;
            this.LockNotify = false;
            this.enabled = true;
            this.pattern = "";
        }

        /// <summary>
        /// Procedura podpięta pod zdarzenie zmiany wartości pola.
        /// </summary>
        public EditorFieldChanged ValueChanged
        {
            get { return editorFieldValueChanged; }
            set { editorFieldValueChanged = value; }
        }

        /// <summary>
        /// Procedura podpięta pod zdarzenie zmiany dostępności pola.
        /// </summary>
        public EditorFieldChanged EnabledChanged
        {
            get { return editorFieldEnabledChanged; }
            set { editorFieldEnabledChanged = value; }
        }

        /// <summary>
        /// Etykieta pola formularza dialogu.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// Nazwa kolumny w tabeli.
        /// </summary>
        public string ColumnName
        {
            get { return columnName; }
        }

        /// <summary>
        /// Specjalny sposób widoku w edytorze.
        /// </summary>
        public EditorFieldType EditorFieldType
        {
            get { return editorFieldType; }
            set { editorFieldType = value; }
        }

        /// <summary>
        /// True, wartość pola jest obowiązkowa.
        /// </summary>
        public bool Required
        {
            get { return required; }
        }

        /// <summary>
        /// Maksymalna liczba znaków w polu edytowalnym.
        /// </summary>
        public int MaxLength
        {
            get { return maxLength; }
        }

        /// <summary>
        /// Wyrażenie regularne weryfikujące zawartość pola edytowalnego.
        /// </summary>
        public string Pattern
        {
            get { return pattern; }
        }

        /// <summary>
        /// True, wartość pola jest pusta.
        /// </summary>
        public bool IsNull
        {
            // DBNull also counts as empty, because its ToString is an empty string.
            get { return value == null || value.ToString() == ""; }
        }

        /// <summary>
        /// Typ słownika wyboru dla EditorFieldType.Button.
        /// </summary>
        public Type Dictionary
        {
            get { return dictionary; }
            set { dictionary = value; }
        }

        public string DictionaryField
        {
            get { return dictionaryField; }
            set { dictionaryField = value; }
        }

        public bool IsEditable
        {
            get { return isEditable; }
            set { isEditable = value; }
        }

        /// <summary>
        /// Wyczyść zawartość pola edytora.
        /// </summary>
        public void Clear()
        {
            value = null;
            // This notifies even when the field was already empty, unlike the Value setter.
            if (editorFieldValueChanged != null && !lockNotify)
            {
                lockNotify = true;
                editorFieldValueChanged(this);
                lockNotify = false;
            }
        }

        /// <summary>
        /// Wartość pola formularza jako tekst.
        /// </summary>
        public string AsString
        {
            get
            {
                if (value == null)
                {
                    return "";
                }
                return value.ToString();
            }
        }

        /// <summary>
        /// Wartość pola formularza jako true lub false.
        /// </summary>
        public bool AsBoolean
        {
            get { return Utils.ToBool(value); }
        }

        /// <summary>
        /// Wartość jako liczba całkowita.
        /// </summary>
        public int AsInt
        {
            get { return Utils.ToInt(value); }
        }

        /// <summary>
        /// Wartość jako liczba całkowita.
        /// </summary>
        public long AsLong
        {
            get { return Utils.ToLong(value); }
        }

        /// <summary>
        /// Wartość pola jako liczba dziesiętna.
        /// </summary>
        public decimal AsDecimal
        {
            get { return Utils.ToDecimal(value); }
            // Setting goes through Value, so currency formatting and change notification apply.
            set { Value = value; }

        }

        /// <summary>
        /// Wartość jako liczba rzeczywista.
        /// </summary>
        public float AsFloat
        {
            get { return Utils.ToFloat(value); }
        }

        /// <summary>
        /// Wartość jako data.
        /// </summary>
        public System.DateTime AsDateTime
        {
            get { return Utils.ToDateTime(value); }
        }

        /// <summary>
        /// Wartość jako strumień.
        /// </summary>
        public Stream AsStream
        {
            get { return Utils.ToStream(AsString); }
        }

        /// <summary>
        /// Wartość pola formularza.
        /// </summary>
        public object Value
        {
            get
            {
                // Currency and Label fields return the stored value as a two-decimal string in the
                // current culture, so 12.5 becomes 12.50. A text that does not parse as decimal
                // gives DBNull, and that includes ordinary Label text. An empty field of any type
                // also gives DBNull.Value, so it reaches the row as NULL.
                if (this.editorFieldType == EditorFieldType.Currency || this.editorFieldType == EditorFieldType.Label)
                {
                    decimal currency;
                    if (!IsNull && decimal.TryParse(value.ToString(), out currency))
                    {
                        return currency.ToString("F2");
                    }
                    else
                    {
                        return DBNull.Value;
                    }
                }
                else if (!IsNull)
                {
                    return value;
                }
                else
                {
                    return DBNull.Value;
                }
            }
            set
            {
                // Values are compared by their ToString forms, so setting 5 over "5" counts as no
                // change: nothing is stored or notified. An empty value, including DBNull,
                // assigned to a field that holds null is stored as given, without conversion or
                // notification.
                if (this.value == null || value == null || this.value.ToString() != value.ToString())
                {
                    if (this.value == null && value != null && value.ToString() == "")
                    {
                        this.value = value;
                        return;
                    }
                    // Date, time, currency and EU-prefix values are converted to strings by Utils
                    // when they are stored. Other types are stored unchanged.
                    if (editorFieldType == EditorFieldType.Date)
                    {
                        this.value = Utils.ToDateString(value);
                    }
                    else if (editorFieldType == EditorFieldType.Time)
                    {
                        this.value = Utils.ToTimeString(value);
                    }
                    else if (editorFieldType == EditorFieldType.DateTime)
                    {
                        this.value = Utils.ToDateTimeString(value);
                    }
                    else if (editorFieldType == EditorFieldType.Currency)
                    {
                        this.value = Utils.ToCurrencyString(value);
                    }
                    else if (editorFieldType == EditorFieldType.PrefixUE)
                    {
                        this.value = Convert.ToString(value).ToUpper();
                    }
                    else
                    {
                        this.value = value;
                    }
                    // lockNotify stops a handler that sets this same field again from re-entering
                    // itself. The nested value is stored but not notified.
                    if (editorFieldValueChanged != null && !lockNotify)
                    {
                        lockNotify = true;
                        editorFieldValueChanged(this);
                        lockNotify = false;
                    }
                }
            }
        }

        /// <summary>
        /// Zapisz zawartość pola do pliku.
        /// </summary>
        /// <param name="fileName">Nazwa pliku</param>
        public void SaveToFile(string fileName)
        {
            File.WriteAllText(fileName, AsString);
        }

        /// <summary>
        /// Załaduj pole z pliku.
        /// </summary>
        /// <param name="fileName">Nazwa pliku</param>
        public void LoadFromFile(string fileName)
        {
            // Loading goes through Value, so type conversion and notification apply, and identical
            // text is ignored.
            this.Value = File.ReadAllText(fileName);
        }

        /// <summary>
        /// Dostępność pola do edycji.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                bool lastValue = enabled;
                enabled = value;
                // This notifies only on an actual change, and the lockNotify guard does not apply.
                if (editorFieldEnabledChanged != null && value != lastValue)
                {
                    editorFieldEnabledChanged(this);
                }
            }
        }

        /// <summary>
        /// Ustaw wartość domyślną wartości pola.
        /// To jest TYLKO wartość domyślna, niemodyfikowana podczas edycji.
        /// </summary>
        public object DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        /// <summary>
        /// Czy to separator.
        /// </summary>
        public bool IsSeparator
        {
            get { return isSeparator; }
        }

        /// <summary>
        /// Przygotuj listę elementów do listy Combo.
        /// </summary>
        public object[] List
        {
            get
            {
                ArrayList items = new ArrayList();
                if (dataFieldListItems == null)
                {
                    // Every read of List queries the database. A table with a parent-identity
                    // column is loaded as a tree, and any other table as a flat select filtered by
                    // whereList.
                    if (DataBase.DataSet.Tables[tableList].Columns.Contains(DataFunctions.ParentIdentity(tableList)))
                    {
                        TreeCategory treeCategory = new TreeCategory();
                        treeCategory.TableName = tableList;
                        treeCategory.ColumnName = fieldListText;
                        treeCategory.SetWhere(GridWhere.Default, whereList);
                        treeCategory.Open();
                        foreach (TreeElement treeElement in treeCategory.TreeElements)
                        {
                            if (treeElement.Value is DataRow)
                            {
                                // Indents by four spaces per level below the first. A level-3
                                // element "Abc" becomes eight spaces followed by "Abc".
                                items.Add(new DataFieldListItem(
                                    (treeElement.Value as DataRow)[fieldListKey].ToString(),
                                    treeElement.Text.PadLeft(treeElement.Text.Length + (treeElement.Level - 1) * 4, ' ')));
                            }
                        }
                    }
                    else
                    {
                        foreach (DataRow dataRow in DataBase.Select("*", tableList, whereList, orderByList, "", 0).Rows)
                        {
                            string text = "";
                            // The display text joins the listed columns, with a space after each
                            // one. Values "Alfa" and "Beta" give "Alfa Beta ", with a trailing
                            // space.
                            foreach (string columnName in fieldListText.Split(','))
                            {
                                text += dataRow[columnName.Trim()].ToString();
                                text += " ";
                            }
                            items.Add(new DataFieldListItem(dataRow[fieldListKey].ToString(), text));
                        }
                    }
                }
                else
                {
                    foreach (DataFieldListItem dataFieldListItem in dataFieldListItems)
                    {
                        items.Add(dataFieldListItem);
                    }
                }
                return items.ToArray();
            }
        }

        /// <summary>
        /// While this is true, Value and Clear change the field silently. Enabled is not affected.
        /// </summary>
        public bool LockNotify
        {
            get { return lockNotify; }
            set { lockNotify = value; }
        }
    }
}
