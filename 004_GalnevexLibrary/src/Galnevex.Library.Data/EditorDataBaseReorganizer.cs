namespace Galnevex.Library.Data
{
    /// <summary>
    /// Reorganizacja bazy danych: odbudowuje plik bazy bez pustych miejsc po usuniętych wpisach i odświeża statystyki indeksów.
    /// </summary>
    public class EditorDataBaseReorganizer : Editor
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public EditorDataBaseReorganizer()
        {
            Title = "reorganizacja bazy danych";
            ImageFileName = "database.png";
        }

        protected override void Create()
        {
            AddSection("Reorganizacja");
            AddSeparator("Kliknij OK, aby uporządkować bazę danych.");
        }

        /// <summary>
        /// Wykonaj reorganizację bazy danych.
        /// </summary>
        public override void Commit()
        {
            DataBase.Command("VACUUM");
            DataBase.Command("ANALYZE");
            EditorMode = EditorMode.Commited;
            Modified = false;
        }
    }
}
