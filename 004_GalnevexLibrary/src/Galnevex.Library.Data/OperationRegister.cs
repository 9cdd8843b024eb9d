using System;
using System.IO;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Rejestr operacji użytkowników zapisywany w pliku OperationRegister.log w katalogu programu
    /// </summary>
    public static class OperationRegister
    {
        /// <summary>
        /// Nazwa pliku rejestru
        /// </summary>
        public static string FileName
        {
            get { return Path.Combine(Utils.CurrentPath, "OperationRegister.log"); }
        }

        /// <summary>
        /// Metoda dopisująca operację do rejestru
        /// </summary>
        /// <param name="operation">Nazwa operacji</param>
        /// <param name="tableName">Tabela, której dotyczy operacja</param>
        /// <param name="description">Opis wpisu</param>
        /// <param name="id">Identyfikator wpisu</param>
        /// <param name="comment">Uwagi</param>
        public static void PutRegister(string operation, string tableName, string description, int id, string comment)
        {
            File.AppendAllText(FileName, string.Join("\t", Utils.ToDateTimeString(DateTime.Now), UserContext.UserName, operation, tableName, description, id.ToString(), comment) + Environment.NewLine);
        }
    }
}
