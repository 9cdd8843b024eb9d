namespace Galnevex.Library.Data
{
    /// <summary>
    /// Dostęp biblioteki do warstwy graficznej (ustawianej przez program przy starcie)
    /// </summary>
    public static class Controller
    {
        /// <summary>
        /// Implementacja warstwy graficznej
        /// </summary>
        public static IController IController { get; set; }

        /// <summary>
        /// Metoda wyświetlająca komunikat o błędzie
        /// </summary>
        /// <param name="message">Treść komunikatu</param>
        public static void Error(string message)
        {
            IController.Error(message);
        }

        /// <summary>
        /// Metoda wyświetlająca informację
        /// </summary>
        /// <param name="message">Treść informacji</param>
        public static void Information(string message)
        {
            IController.Information(message);
        }

        /// <summary>
        /// Funkcja zadająca pytanie z odpowiedziami Tak/Nie
        /// </summary>
        /// <param name="message">Treść pytania</param>
        /// <returns>Prawda, gdy użytkownik wybrał Tak</returns>
        public static bool QuestionYesNo(string message)
        {
            return IController.QuestionYesNo(message);
        }

        /// <summary>
        /// Metoda otwierająca okno edytora
        /// </summary>
        /// <param name="editor">Edytor</param>
        public static void Open(Editor editor)
        {
            IController.Open(editor);
        }

        /// <summary>
        /// Funkcja pytająca o nazwę zapisywanego pliku
        /// </summary>
        /// <param name="title">Tytuł okna</param>
        /// <param name="filter">Filtr typów plików</param>
        /// <param name="defaultExt">Domyślne rozszerzenie</param>
        /// <param name="fileName">Proponowana nazwa pliku</param>
        /// <returns>Wybrana nazwa pliku lub pusty łańcuch, gdy użytkownik zrezygnował</returns>
        public static string SaveFileBox(string title, string filter, string defaultExt, string fileName)
        {
            return IController.SaveFileBox(title, filter, defaultExt, fileName);
        }
    }
}
