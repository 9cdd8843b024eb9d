/*
 * Defines the application shell. The constructor sets the titles, the Polish inflected names for a
 * database and the trial length. Create registers the windows in menu order, and
 * SetDefaultSettings supplies the defaults that Biblioteka and the configuration form read.
 */
using Galnevex.Library.Data;

namespace Galnevex.InwestorBudowlany.Data
{
  /// <summary>
  /// Aplikacja InwestorBudowlany.
  /// </summary>

  public class InwestorBudowlany : Main
  {
 
    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    
    public InwestorBudowlany()
    {
      Main.Title = "Inwestor budowlany";
      Main.Subtitle = "Inwestor budowlany";

      // Two comma-separated strings of six forms each, singular then plural, in the order of the
      // Polish cases nominative, genitive, dative, accusative, instrumental and locative.
      DataBaseManager.SetNames("Inwestycja, Inwestycji, Inwestycji, Inwestycję, Inwestycją, Iwestycji",
                               "Inwestycje, Inwestycji, Inwestycjami, Inwestycje, Inwestycjami, Inwestycjach");

      License.TrialDays = 14;
    }
  
    /// <summary>
    /// Funkcja dodaje do aplikacji klasy graficzne. Umożliwia tworzenie grup drzew folderów wyświetlanych po lewej stronie aplikacji.
    /// </summary>

    protected override void Create()
    {
      base.Create();

      AddWindow(typeof(BrowserWydatki), "Wydatki", "wydatki.png", true);
      AddWindow(typeof(TreeEtapy), "Etapy budowy", "etapy.png", OptionActions.Browse | OptionActions.Prev);
      AddWindow(typeof(BrowserDostawcyWykonawcy), "Dostawcy i wykonawcy", "dostawcywykonawcy.png", OptionActions.Browse | OptionActions.Prev);
      AddWindow(typeof(BrowserReminder), "Przypomnienia", "przypomnienia.png", OptionActions.Browse | OptionActions.Prev);
      AddWindow(typeof(ReportsInwestorBudowlany), "Zestawienia", "zestawienia.png", OptionActions.Browse | OptionActions.Prev);
      // "Dodatki" is a window given no type; the AddSubWindow calls that follow it add the loan
      // calculator and the exchange rates.
      AddWindow("Dodatki", "dodatki.png");
      AddSubWindow(typeof(KalkulatorKredytowy), "Kalkulator kredytowy", "kredyt.png", OptionActions.Prev);
      AddSubWindow(typeof(BrowserWaluty), "Kursy walut NBP", "waluty.png", OptionActions.Prev | OptionActions.Print);
      AddWindow(typeof(ConfigurationBudzetDomowy), "Konfiguracja", "configure.png", OptionActions.Browse | OptionActions.Prev);
    }

    /// <summary>
    /// Podaje nową strukturę bazy danych.
    /// </summary>

    protected override void DataBaseReorganization()
    {
    }

    /// <summary>
    /// Ustawia domyślne wartości ustawień aplikacji.
    /// </summary>

    protected override void SetDefaultSettings()
    {
      // The currency default matches the "zł" fallback in Biblioteka.Waluta. The four Wydatki
      // trees start as dates, stages, suppliers and charge types, using DrzewaFiltrow codes, and
      // date hints default to repeating the last entry's date.
      Settings.SetDefault("Aplikacja", "Waluta", "zł");
      Settings.SetDefault("Wydatki", "PodpowiadanieDat", PodpowiadanieDat.Ostatnia);
      Settings.SetDefault("Wydatki", "LeftTop", DrzewaFiltrow.Data);
      Settings.SetDefault("Wydatki", "LeftBottom", DrzewaFiltrow.Etap);
      Settings.SetDefault("Wydatki", "RightTop", DrzewaFiltrow.DostawcaWykonawca);
      Settings.SetDefault("Wydatki", "RightBottom", DrzewaFiltrow.Rodzaj);
    }
  
  } // class InwestorBudowlany

} // namespace Galnevex.InwestorBudowlany.Data
