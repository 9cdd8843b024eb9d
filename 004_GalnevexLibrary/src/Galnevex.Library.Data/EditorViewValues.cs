/*
 * Shows every column of the current entry as a field named after that column, with a field kind
 * chosen from the column's data type. The identity column is locked.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Wartości wszystkich kolumn jednego wpisu tabeli, do podglądu i poprawienia.
    /// </summary>
    public class EditorViewValues : Editor
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="tableName">Nazwa tabeli wpisu</param>
        public EditorViewValues(string tableName)
        {
            TableName = tableName;
            Title = "wartości wpisu";
            ImageFileName = "details.png";
        }

        protected override void Create()
        {
            AddSection("Wartości");
            foreach (DataColumn dataColumn in DataRow.Table.Columns)
            {
                AddDataField(dataColumn.ColumnName, dataColumn.ColumnName, FieldType(dataColumn.DataType));
            }
            // The identity field stays visible but cannot be changed.
            this[DataFunctions.Identity(TableName)].Enabled = false;
        }

        /// <summary>
        /// Maps a column type to a field kind. For example, Int64 gives Integer and Decimal gives
        /// Float, while types not listed, such as DateTime or Byte, fall back to String.
        /// </summary>
        private static EditorFieldType FieldType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return EditorFieldType.Boolean;
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return EditorFieldType.Integer;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return EditorFieldType.Float;
                default:
                    return EditorFieldType.String;
            }
        }
    }
}
