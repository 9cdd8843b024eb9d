/*
 * Declares the enumerations and delegate types that the library's grid, editor, database,
 * clipboard, accounting and option code share, with OptionActions as a combinable bit-flag set.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data
{
    // Typy kolumn siatki.
    public enum GridColumnType
    {
        Text, LongText, Integer, Float, Decimal, Currency, Rate,
        Date, Time, DateTime, Boolean, List, Hidden,
        Float0, Float1, Float2, Float3, Float4, Float5, Float6, Float7, Float8, Float9
    }

    // Typy pól edytora.
    public enum EditorFieldType
    {
        String, LongText,
        Integer, Float, Numeric,
        Currency, CurrencyReadOnly, Label,
        Date, Time, DateTime, Boolean, BooleanLongText,
        List, Button, Search, Hidden, Internal, File,
        NIP, CompanyNIP, NIPUE, PrefixUE, REGON, PESEL, IBAN, EMail,
        PostCode, City
    }

    public enum EditorMode
    {
        None, Insert, InsertLink, Update, View, Open,
        Commited, Rollbacked
    }

    public enum EditorGridPreferencesMode { Grid, Details }

    public enum DataBaseEngine
    {
        SQLite, MySQL, MicrosoftAccessDAO
    }

    public enum ClipboardMethod { Copy, Cut }

    public enum AccountingViewPeriod { Monthly, Quarterly, Yearly }

    public enum GridWhere { Default, Filter, User }

    /// <summary>
    /// Each single member is a distinct power of two, so values combine with bitwise OR and are
    /// tested with masks.
    /// </summary>
    [Flags]
    public enum OptionActions
    {
        None = 0,
        Browse = 1,
        Insert = 2,
        Edit = 4,
        /// <summary>
        /// Equals 2 | 4 = 6; HasFlag(InsertUpdate) needs both bits, while (value &amp;
        /// InsertUpdate) != 0 matches either one.
        /// </summary>
        InsertUpdate = Insert | Edit,
        InsertLink = 8,
        FilteredAdd = 16,
        Open = 32,
        Print = 64,
        Prev = 128,
        ShowDialog = 256,
        Single = 512,
        Unique = 1024,
        CreateGrid = 2048,
        CreateTree = 4096,
        CreateForm = 8192,
        RegularOption = 16384,
        CheckOption = 32768,
        RadioOption = 65536,
        /// <summary>
        /// Equals 1 | 6 | 64 = 71, covering Browse, Insert, Edit and Print only.
        /// </summary>
        AllActions = Browse | InsertUpdate | Print
    }

    public delegate void EditorFieldChanged(EditorField editorField);

    public delegate void EventDelegate();

    public delegate void SetDataRowDelegate(DataRow dataRow);
}
