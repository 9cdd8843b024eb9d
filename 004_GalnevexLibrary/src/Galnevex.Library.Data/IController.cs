namespace Galnevex.Library.Data
{
    /// <summary>
    /// Interfejs warstwy graficznej, przez który biblioteka komunikuje się z użytkownikiem
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Metoda wyświetlająca komunikat o błędzie
        /// </summary>
        /// <param name="message">Treść komunikatu</param>
        void Error(string message);

        /// <summary>
        /// Metoda wyświetlająca informację
        /// </summary>
        /// <param name="message">Treść informacji</param>
        void Information(string message);

        /// <summary>
        /// Funkcja zadająca pytanie z odpowiedziami Tak/Nie
        /// </summary>
        /// <param name="message">Treść pytania</param>
        /// <returns>Prawda, gdy użytkownik wybrał Tak</returns>
        bool QuestionYesNo(string message);

        /// <summary>
        /// Metoda otwierająca okno edytora
        /// </summary>
        /// <param name="editor">Edytor</param>
        void Open(Editor editor);

        /// <summary>
        /// Funkcja pytająca o nazwę zapisywanego pliku
        /// </summary>
        /// <param name="title">Tytuł okna</param>
        /// <param name="filter">Filtr typów plików</param>
        /// <param name="defaultExt">Domyślne rozszerzenie</param>
        /// <param name="fileName">Proponowana nazwa pliku</param>
        /// <returns>Wybrana nazwa pliku lub pusty łańcuch, gdy użytkownik zrezygnował</returns>
        string SaveFileBox(string title, string filter, string defaultExt, string fileName);
    }
}
