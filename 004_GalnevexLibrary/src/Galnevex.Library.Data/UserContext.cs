using System.Data;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Zalogowany użytkownik i jego prawa (tabele _USER i _PERMISSION)
    /// </summary>
    public static class UserContext
    {
        /// <summary>
        /// Określa, czy użytkownik jest zalogowany
        /// </summary>
        public static bool IsLogged { get; private set; }

        /// <summary>
        /// Nazwa zalogowanego użytkownika
        /// </summary>
        public static string UserName { get; private set; } = "";

        /// <summary>
        /// Prawo dodawania nowych wpisów
        /// </summary>
        public static bool IsInsertPermission { get; private set; }

        /// <summary>
        /// Prawo modyfikowania wpisów
        /// </summary>
        public static bool IsUpdatePermission { get; private set; }

        /// <summary>
        /// Prawo usuwania wpisów
        /// </summary>
        public static bool IsDeletePermission { get; private set; }

        /// <summary>
        /// Funkcja logowania do otwartej bazy danych po połączeniu: wylogowuje poprzedniego użytkownika
        /// i loguje jedynego aktywnego użytkownika, gdy nie ma on hasła
        /// </summary>
        /// <returns>Prawda, gdy użytkownik został zalogowany</returns>
        public static bool Login()
        {
            IsLogged = false;
            UserName = "";

            DataTable users = DataBase.Select("*", "_USER", DataFunctions.WhereEquals("ACTIVE", true));

            return users.Rows.Count == 1 && Login(users.Rows[0]["USERNAME"].ToString(), "");
        }

        /// <summary>
        /// Funkcja logowania użytkownika
        /// </summary>
        /// <param name="userName">Nazwa użytkownika</param>
        /// <param name="password">Hasło</param>
        /// <returns>Prawda, gdy nazwa i hasło należą do aktywnego użytkownika</returns>
        public static bool Login(string userName, string password)
        {
            foreach (DataRow user in DataBase.Select("*", "_USER", DataFunctions.WhereEquals("ACTIVE", true)).Rows)
            {
                if (user["USERNAME"].ToString() == userName && user["PASSWORD"].ToString() == password)
                {
                    long id = Utils.ToLong(user["ID__USER"]);

                    IsInsertPermission = Permission(id, "INSERT");
                    IsUpdatePermission = Permission(id, "UPDATE");
                    IsDeletePermission = Permission(id, "DELETE");
                    UserName = userName;
                    IsLogged = true;

                    OperationRegister.PutRegister("Logowanie", "", "", 0, "");
                    return true;
                }
            }

            return false;
        }

        private static bool Permission(long id, string name)
        {
            return Utils.ToBool(DataBase.SimpleSelect("ENABLED", "_PERMISSION", DataFunctions.And(DataFunctions.WhereEquals("ID__USER", id), DataFunctions.WhereEquals("NAME", name))));
        }
    }
}
