namespace Galnevex.Library.Data
{
    /// <summary>
    /// Element drzewa.
    /// </summary>
    public class TreeElement
    {
        public TreeElement(string id, string text, object value, TreeElement parent)
        {
            Id = id;
            Text = text;
            Value = value;
            Parent = parent;
            Level = parent == null ? 0 : parent.Level + 1;
        }

        /// <summary>
        /// Identyfikator elementu.
        /// </summary>
        public string Id { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Wartość elementu (wiersz danych słownika albo okres drzewa dat).
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Element nadrzędny (null dla korzenia).
        /// </summary>
        public TreeElement Parent { get; set; }

        /// <summary>
        /// Poziom zagłębienia (0 dla korzenia).
        /// </summary>
        public int Level { get; set; }

        public bool IsExpand { get; set; }
    }
}
