/*
 * Lets the user pick a database file from DataBaseManager's list, either at program start or to
 * switch during work. At start Open opens the chosen file at once. Later the form only remembers a
 * different file, and the switch itself runs from FormClosed through
 * FormController.ChangeDataBase. Chosen reports that Open was pressed, even when the current file
 * was picked again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library.Data;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Wybór bazy danych (firmy, profilu) przy starcie programu lub jej przełączenie w trakcie pracy.
    /// </summary>
    public class FormDataBase : Form
    {
        /// <summary>
        /// True for the choice made at program start. In that mode Open opens the file directly,
        /// and the cancel button gets its other caption.
        /// </summary>
        private readonly bool startup;
        private bool chosen;
        /// <summary>
        /// File to switch to after the form closes. It stays null at start and when the file
        /// already open is chosen again.
        /// </summary>
        private string fileName;
        private Label label;
        private ListBox listBox;
        private Button buttonOpen;
        private Button buttonAdd;
        private Button buttonCancel;

        public FormDataBase(bool startup)
        {
            this.startup = startup;
            InitializeComponent();
            this.label.Text = "Wybierz " + DataBaseManager.GetSingularDataName(4, true) + ":";
            // At start the last used database is preselected; otherwise the current one is.
            this.FillList(startup ? DataBaseManager.LastUsedDataBase : DataBaseManager.CurrentDataBase);
        }

        /// <summary>
        /// True, gdy wybrano i otwarto bazę danych.
        /// </summary>
        public bool Chosen
        {
            get { return this.chosen; }
        }

        private void FillList(DataBaseItem selectedItem)
        {
            this.listBox.Items.Clear();
            foreach (DataBaseItem dataBaseItem in DataBaseManager.DataBaseItems)
            {
                this.listBox.Items.Add(dataBaseItem);
                // Items match by FileName, so a rebuilt list keeps the selection. With no match
                // the first item is selected, and Open is disabled only for an empty list.
                if (selectedItem != null && dataBaseItem.FileName == selectedItem.FileName)
                {
                    this.listBox.SelectedItem = dataBaseItem;
                }
            }
            if (this.listBox.SelectedIndex < 0 && this.listBox.Items.Count > 0)
            {
                this.listBox.SelectedIndex = 0;
            }
            this.buttonOpen.Enabled = this.listBox.Items.Count > 0;
        }

        private void ButtonOpenClick(object sender, EventArgs e)
        {
            DataBaseItem dataBaseItem = this.listBox.SelectedItem as DataBaseItem;
            if (dataBaseItem == null)
            {
                return;
            }

            if (this.startup)
            {
                DataBase.Open(dataBaseItem.FileName);
            }
            else if (dataBaseItem.FileName != DataBase.FileName)
            {
                // Choosing the file already open stores nothing, so no switch happens, yet Chosen
                // is still set.
                this.fileName = dataBaseItem.FileName;
            }

            this.chosen = true;
            this.DialogResult = DialogResult.OK;
        }

        private void ButtonAddClick(object sender, EventArgs e)
        {
            FormDataBaseAdd formDataBaseAdd = new FormDataBaseAdd();
            if (formDataBaseAdd.ShowDialog() == DialogResult.OK)
            {
                // After a successful add the list is rebuilt from DataBaseManager, keeping the
                // item that was selected.
                DataBaseManager.CreateDataBasesList();
                this.FillList(this.listBox.SelectedItem as DataBaseItem);
            }
            formDataBaseAdd.Dispose();
        }

        private void FormDataBaseFormClosed(object sender, FormClosedEventArgs e)
        {
            // Przełączenie bazy po zamknięciu okna, bo ukrywa i odbudowuje okno główne.
            if (this.fileName != null)
            {
                FormController.ChangeDataBase(this.fileName);
            }
        }

        private void InitializeComponent()
        {
            this.label = new Label();
            this.listBox = new ListBox();
            this.buttonOpen = new Button();
            this.buttonAdd = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // label
            this.label.Location = new Point(Schemas.Scale(12), Schemas.Scale(12));
            this.label.Size = new Size(Schemas.Scale(300), Schemas.Scale(18));
            // listBox
            this.listBox.IntegralHeight = false;
            this.listBox.Location = new Point(Schemas.Scale(12), Schemas.Scale(34));
            this.listBox.Size = new Size(Schemas.Scale(300), Schemas.Scale(220));
            this.listBox.DoubleClick += new EventHandler(this.ButtonOpenClick);
            // buttonOpen
            this.buttonOpen.Location = new Point(Schemas.Scale(324), Schemas.Scale(34));
            this.buttonOpen.Size = new Size(Schemas.Scale(100), Schemas.Scale(28));
            this.buttonOpen.Text = "&Otwórz";
            this.buttonOpen.Click += new EventHandler(this.ButtonOpenClick);
            // buttonAdd
            this.buttonAdd.Location = new Point(Schemas.Scale(324), Schemas.Scale(68));
            this.buttonAdd.Size = new Size(Schemas.Scale(100), Schemas.Scale(28));
            this.buttonAdd.Text = "&Dodaj...";
            this.buttonAdd.Click += new EventHandler(this.ButtonAddClick);
            // buttonCancel
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(Schemas.Scale(324), Schemas.Scale(226));
            this.buttonCancel.Size = new Size(Schemas.Scale(100), Schemas.Scale(28));
            this.buttonCancel.Text = this.startup ? "&Zakończ" : "&Anuluj";
            // FormDataBase
            this.AcceptButton = this.buttonOpen;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(Schemas.Scale(436), Schemas.Scale(266));
            this.Controls.Add(this.label);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonCancel);
            this.Font = Schemas.GetFont();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Main.Subtitle;
            this.FormClosed += new FormClosedEventHandler(this.FormDataBaseFormClosed);
            this.ResumeLayout(false);
        }
    }
}
