namespace Galnevex.Library.Data
{
    /// <summary>
    /// Konsola SQL: wykonuje w bazie danych wpisane polecenie.
    /// </summary>
    public class EditorConsoleSQL : Editor
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public EditorConsoleSQL()
        {
            Title = "konsola SQL";
            ImageFileName = "database.png";
        }

        protected override void Create()
        {
            AddSection("Polecenie");
            AddDataField("Polecenie SQL", "SQL", EditorFieldType.LongText, true);
        }

        /// <summary>
        /// Wykonaj polecenie w bazie danych.
        /// </summary>
        public override void Commit()
        {
            DataBase.Command(this["SQL"].AsString);
            EditorMode = EditorMode.Commited;
            Modified = false;
        }
    }
}
