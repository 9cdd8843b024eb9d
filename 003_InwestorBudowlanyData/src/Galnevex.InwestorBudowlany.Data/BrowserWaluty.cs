/*
 * Shows one day's exchange rates from the WALUTA table, which Aktualizacja refreshes through
 * REST.NBPC. The constructor loads the date last saved in settings without opening the view. The
 * three options move the held date back a day, forward a day or to today, then reload and open.
 */
using System;
using System.Data;
using Galnevex.Library.Data;
using Galnevex.Library.WebServices;

namespace Galnevex.InwestorBudowlany.Data
{
  class BrowserWaluty : Browser
  {
    /// <summary>
    /// Holds the date currently shown; Poprzedni and Nastepny step from it, and the constructor
    /// sets it through Aktualizacja before any option can run.
    /// </summary>
    DateTime data;

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>

    public BrowserWaluty()
    {
      TableName = "WALUTA";
      Title = "Kursy walut NBP";
      ImageFileName = "waluty.png";

      IsDelete = false;

      AddColumn("Nazwa waluty", "NAZWA");
      AddColumn("Kod", "KOD");
      AddColumn("Kurs zakupu [zł]", "KUPNO", GridColumnType.Rate);
      AddColumn("Kurs sprzedaży [zł]", "SPRZEDAZ", GridColumnType.Rate); 

      AddOption(new EventHandler(Poprzedni), "Poprzedni", "back.png", "", "", "Kliknij, aby pobrać notowania dla wcześniejszego dnia", false);
      AddOption(new EventHandler(Nastepny), "Nastepny", "forward.png", "", "", "Kliknij, aby pobrać notowania dla następnego dnia", false);
      AddOption(new EventHandler(Dzisiaj), "Aktualny", "today.png", "", "", "Kliknij, aby pobrać aktualne notowania", false); 

      Aktualizacja(Settings.ReadDate("Waluty", "Data", DateTime.Now), false);
    }

    void Poprzedni(object sender, EventArgs e)
    {
      Aktualizacja(data.AddDays(-1), true); 
    }

    void Nastepny(object sender, EventArgs e)
    {
      Aktualizacja(data.AddDays(1), true); 
     }

    void Dzisiaj(object sender, EventArgs e)
    {
      Aktualizacja(DateTime.Now, true); 
    }

    void Aktualizacja(DateTime data, bool open) 
    {
      this.data = data; 

      try
      {
        REST REST = new REST();
        ExchangeRatesTableC TABELA = REST.NBPC(data);

        foreach (RateC POZYCJA in TABELA.rates)
        {
          // Rows are matched by currency code, so each code keeps one row that is updated in
          // place, and only codes not yet stored get a new row with name and code.
          DataRow ROW = DataBase.TopSelect("*", "WALUTA", DataFunctions.WhereEquals("KOD", POZYCJA.Code), "", "");

          if (ROW == null)
          {
            ROW = DataBase.Insert("WALUTA");
            ROW["NAZWA"] = POZYCJA.Currency;
            ROW["KOD"] = POZYCJA.Code;
          }
          else
          {
            ROW = DataBase.Update("WALUTA", Utils.ToLong(ROW["ID_WALUTA"]));
          }

          ROW["KUPNO"] = Utils.ToDecimal(POZYCJA.Bid);
          ROW["SPRZEDAZ"] = Utils.ToDecimal(POZYCJA.Ask);
          DataBase.Post(ROW);
        }

        this.SetWhere(10, "");
        this.SetInformation("Data", Utils.ToDateString(data), "calendar.png");
        this.SetInformation("Numer tabeli kursowej", TABELA.no);
      }
      catch (Exception)
      {
        // After any failure the condition "KOD <> KOD" matches no row, so the grid shows nothing
        // instead of another day's rates, and the info panel reports that there are no quotes.
        this.SetWhere(10, "KOD <> KOD");
        this.SetInformation("Data", Utils.ToDateString(data), "calendar.png");
        this.SetInformation("Numer tabeli kursowej", "Brak notowań", "error.png");
      }

      // The date is saved even after a failure, so the next start reopens that same day.
      Settings.WriteDate("Waluty", "Data", data);

      if (open)
        Open();
    }

  } // class BrowserWaluty

} // namespace Galnevex.InwestorBudowlany.Data
