using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Zmiana nazwy bieżącej bazy danych (firmy, profilu), czyli nazwy jej pliku.
    /// </summary>
    public class FormDataBaseRename : FormDataBaseAdd
    {
        public FormDataBaseRename()
        {
            this.Text = "Zmiana nazwy " + DataBaseManager.GetSingularDataName(2, true);
            this.label.Text = "Nowa nazwa " + DataBaseManager.GetSingularDataName(2, true) + ":";
            this.textBox.Text = DataBaseManager.CurrentDataBase.Name;
        }

        protected override bool Save(string name)
        {
            DataBase.Rename(name + ".db");
            return true;
        }
    }
}
