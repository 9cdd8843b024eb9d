/*
 * Shows currency buy and sell rates for one chosen day and keeps the WALUTA table in step with
 * them. On construction the browser restores the last viewed date from settings and loads that
 * day's rates without opening the view. The Poprzedni, Nastepny and Aktualny options step the date
 * back or forward by one day, or set it to today, then reload and open the view. Every load goes
 * through Aktualizacja. It downloads the rate table for the date, inserts or updates one WALUTA
 * row per currency code, and saves the date for the next session.
 */
using System;
using System.Data;
using Galnevex.Library.Data;
using Galnevex.Library.WebServices;

namespace Galnevex.BudzetDomowy.Data
{
    #region Klasa BrowserWaluty

    /// <summary>
    /// Tabela <b>Waluta</b>, opis walut.
    /// </summary>
    internal class BrowserWaluty : Browser
    {
        #region Pola
        //Przechowuje aktualna datę notowań
        private DateTime data;
        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public BrowserWaluty()
        {
            TableName = "WALUTA";
            Title = "Kursy walut NBP";
            ImageFileName = "waluty.png";
            // Rows are written only by Aktualizacja from downloaded rates, so deleting them from
            // the grid is switched off.
            IsDelete = false;

            AddColumn("Nazwa waluty", "NAZWA", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Kod", "KOD", GridColumnType.Text, true, 0, true, 0);
            AddColumn("Kurs zakupu [zł]", "KUPNO", GridColumnType.Decimal, true, 0, true, 0);
            AddColumn("Kurs sprzedaży [zł]", "SPRZEDAZ", GridColumnType.Decimal, true, 0, true, 0);

            AddOption(Poprzedni, "Poprzedni", "back.png", "", "", "Kliknij, aby pobrać notowania dla wcześniejszego dnia", false);
            AddOption(Nastepny, "Nastepny", "forward.png", "", "", "Kliknij, aby pobrać notowania dla następnego dnia", false);
            AddOption(Dzisiaj, "Aktualny", "today.png", "", "", "Kliknij, aby pobrać aktualne notowania", false);

            // open is false here, so the constructor only fills the table and the information
            // panel. The options below pass true so the view is reopened.
            Aktualizacja(Settings.ReadDate("Waluty", "Data", DateTime.Now), false);
        }



        #endregion

        #region Metody private

        /// <summary>
        /// Modyfikuje datę na poprzedni dzień.
        /// </summary>
        private void Poprzedni(object sender, EventArgs e)
        {
            // Steps from the date kept in the field. Aktualizacja updates that field even when a
            // download fails, so repeated clicks keep moving one day at a time across days without
            // quotes.
            Aktualizacja(data.AddDays(-1), true);
        }

        /// <summary>
        /// Modyfikuje datę na  nastepny dzień.
        /// </summary>
        private void Nastepny(object sender, EventArgs e)
        {
            Aktualizacja(data.AddDays(1), true);
        }

        /// <summary>
        /// Modyfikuje datę na dzisiejszy dzień.
        /// </summary>
        private void Dzisiaj(object sender, EventArgs e)
        {
            Aktualizacja(DateTime.Now, true);
        }
        #endregion

        #region Metody protected

        /// <summary>
        /// Wykonuje aktualizację notowań walut..
        /// </summary>
        /// <param name="data">Data notowania, aktualna.</param>
        private void Aktualizacja(DateTime data, bool open)
        {
            // Stored before the download, so the navigation options work from this date whether or
            // not the fetch succeeds.
            this.data = data;
            try
            {
                REST webServices = new REST();

                ExchangeRatesTableC waluty = webServices.NBPC(data);
                foreach (RateC waluta in waluty.rates)
                {
                    // Currencies are matched by KOD. An unknown code gets a new row with its name
                    // and code. A known code keeps its name and only has its bid and ask rates
                    // replaced.
                    DataRow row = DataBase.TopSelect("*", "WALUTA", DataFunctions.WhereEquals("KOD", waluta.Code));
                    if (row == null)
                    {
                        row = DataBase.Insert("WALUTA");
                        row["NAZWA"] = waluta.Currency;
                        row["KOD"] = waluta.Code;
                    }
                    else
                        row = DataBase.Update("WALUTA", Utils.ToLong(row["ID_WALUTA"]));
                    row["KUPNO"] = Utils.ToDecimal(waluta.Bid);
                    row["SPRZEDAZ"] = Utils.ToDecimal(waluta.Ask);
                    DataBase.Post(row);
                }
                // On success the filter is cleared so all stored currencies are shown.
                SetWhere(10, "");
                SetInformation("Data", Utils.ToDateString(data), "calendar.png");
                SetInformation("Numer tabeli kursowej", waluty.no, "");
            }
            catch (Exception)
            {
                // Any exception in the download or in saving ends here. KOD <> KOD is false for
                // every row that has a code, so the grid shows nothing instead of the rates of
                // another day, and the table number reads "Brak notowań".
                SetWhere(10, "KOD <> KOD");
                SetInformation("Data", Utils.ToDateString(data), "calendar.png");
                SetInformation("Numer tabeli kursowej", "Brak notowań", "error.png");
            }
            // Saved on both paths, so the next start returns to the last requested date even when
            // that date had no quotes.
            Settings.WriteDate("Waluty", "Data", data);
            if (open)
                Open();
        }
        #endregion
    }
    #endregion
}
