/*
 * Configures a desktop data application. The BudzetDomowy subclass of Main registers the windows,
 * applies numbered schema changes, seeds settings defaults and yields editors at start-up. Browser
 * and Editor subclasses bind grids and forms to tables such as DOCHOD, KATEGORIA, MIEJSCE and
 * PORTFEL. Three Editor subclasses set no table and act as calculators that recompute read-only
 * result fields in ValueChanged. Settings are the shared state: Biblioteka reads the unit label
 * appended to money captions, and ConfigurationBudzetDomowy edits the same section/key pairs that
 * SetDefaultSettings seeds and EditorDochody reads. Collection classes of DataFieldListItem supply
 * both dropdown items and the integer constants the code compares against.
 */
using System;
using Galnevex.Library.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Galnevex.BudzetDomowy.Data
{
    /// <summary>
    /// Static helpers for the money unit text that the browsers and editors below append to their
    /// captions.
    /// </summary>
    public class Biblioteka
    {
        /// <summary>
        /// Reads the setting on every access, falling back to "zł". A changed value therefore
        /// appears in captions built afterwards, while captions already built in constructors keep
        /// the old text.
        /// </summary>
        public static string Waluta
        {
            get
            {
                return Settings.ReadString("Aplikacja", "Waluta", "zł");
            }
        }

        /// <summary>
        /// Wraps the unit in brackets with a leading space so it can be appended to a caption. For
        /// example, "Kwota" + " [zł]" gives "Kwota [zł]".
        /// </summary>
        public static string JednostkaWaluta
        {
            get
            {
                return " [" + Waluta + "]";
            }
        }
    }

    /// <summary>
    /// Application shell: window list, schema steps, settings defaults and start-up editors.
    /// </summary>
    public class BudzetDomowy : Main
    {
        /// <summary>
        /// The base constructor runs first. Titles, the trial length and the names handed to
        /// DataBaseManager are then set before Create registers any window.
        /// </summary>
        public BudzetDomowy()
           :base()
        {
            Title = "Budżet Domowy";
            Subtitle = "Budżet Domowy";

            License.TrialDays = 10;

            DataBaseManager.SetNames("Profil, Profilu, Profilowi, Profil, Profilem, Profilu", "Profile, Profili, Profilom, Profile, Profilami, Profilach");
        }

        /// <summary>
        /// base.Create runs before any window is added. The four AddSubWindow calls come right
        /// after the type-less "Dodatki" entry, so keep them together with it when reordering.
        /// </summary>
        protected override void Create()
        {
            base.Create();

            AddWindow(typeof(BrowserWydatki), "Wydatki", "wydatki.png", true);
            AddWindow(typeof(BrowserDochody), "Dochody", "dochody.png", OptionActions.AllActions);
            AddWindow(typeof(TreeKategorie), "Kategorie", "kategorie.png", OptionActions.AllActions);
            AddWindow(typeof(BrowserMiejscaWydatkow), "Miejsca", "miejscawydatkow.png", OptionActions.AllActions);
            AddWindow(typeof(BrowserZrodlaDochodow), "Źródla dochodów", "zrodladochodow.png", OptionActions.AllActions);
            AddWindow(typeof(BrowserPortfele), "Portfele", "portfele.png", OptionActions.AllActions);
            AddWindow(typeof(BrowserWydatkiStale), "Wydatki stałe", "wydatkistale.png", OptionActions.AllActions);
            AddWindow(typeof(BrowserReminder), "Przypomnienia", "przypomnienia.png", OptionActions.AllActions);
            AddWindow(typeof(ReportsBudzetDomowy), "Zestawienia", "zestawienia.png", OptionActions.AllActions);
            AddWindow("Dodatki", "dodatki.png");
            AddSubWindow(typeof(KalkulatorCen), "Kalkulator hipotetycznych cen", "kalkulatorcen.png", OptionActions.InsertUpdate);
            AddSubWindow(typeof(KosztyPodrozy), "Koszty podróży samochodem", "samochod.png", OptionActions.InsertUpdate);
            AddSubWindow(typeof(KalkulatorKredytowy), "Kalkulator kredytowy", "kredyt.png", OptionActions.InsertUpdate);
            AddSubWindow(typeof(BrowserWaluty), "Kursy walut NBP", "waluty.png", OptionActions.FilteredAdd);
            AddWindow(typeof(ConfigurationBudzetDomowy), "Konfiguracja", "configure.png", OptionActions.AllActions);
        }

        /// <summary>
        /// Each Reorganization pairs a number with one SQL statement. Statements sharing a number
        /// are listed in the order they must run against the database.
        /// </summary>
        protected override void DataBaseReorganization()
        {
            Reorganization(4, "ALTER TABLE _USER DROP PASSWORD");
            Reorganization(4, "ALTER TABLE _USER ADD PASSWORD TEXT");
            // The admin user row with ID__USER 1 is inserted first, because the four permission
            // rows below refer to ID__USER 1.
            Reorganization(4, "INSERT INTO _USER (ID__USER, FIRST_NAME, USERNAME, PASSWORD, ACTIVE) VALUES (1, 'Administrator', 'admin', '', 1)");
            Reorganization(4, "INSERT INTO _PERMISSION (ID__PERMISSION, ID__USER, NAME, TITLE, ENABLED) VALUES (1, 1, 'INSERT', 'Dodawanie nowych wpisów', 1)");
            Reorganization(4, "INSERT INTO _PERMISSION (ID__PERMISSION, ID__USER, NAME, TITLE, ENABLED) VALUES (2, 1, 'UPDATE', 'Modyfikowanie wpisów', 1)");
            Reorganization(4, "INSERT INTO _PERMISSION (ID__PERMISSION, ID__USER, NAME, TITLE, ENABLED) VALUES (3, 1, 'DELETE', 'Usuwanie wpisów', 1)");
            Reorganization(4, "INSERT INTO _PERMISSION (ID__PERMISSION, ID__USER, NAME, TITLE, ENABLED) VALUES (4, 1, 'CONFIGURATION', 'Dostęp do konfiguracji', 1)");
            Reorganization(4, "ALTER TABLE ZRODLO ADD OPIS TEXT");

            // Rebuilds _USER in four steps: create a copy table, copy the rows, drop the old
            // table, then rename the copy. The copy must come before the DROP, or the user rows
            // are lost, including the admin row added under 4.
            Reorganization(5, "CREATE TABLE _USER_TEMP (ID__USER INTEGER NOT NULL UNIQUE, USERNAME TEXT NOT NULL, PASSWORD	TEXT, FIRST_NAME TEXT, LAST_NAME TEXT, ACTIVE INTEGER, PRIMARY KEY(ID__USER))");
            Reorganization(5, "INSERT INTO _USER_TEMP (ID__USER, USERNAME, PASSWORD, FIRST_NAME, LAST_NAME, ACTIVE) SELECT ID__USER, USERNAME, PASSWORD, FIRST_NAME, LAST_NAME, ACTIVE FROM _USER");
            Reorganization(5, "DROP TABLE _USER");
            Reorganization(5, "ALTER TABLE _USER_TEMP RENAME TO _USER");

            //Zmiana walut na NBP
            Reorganization(8, "CREATE TABLE WALUTA (ID_WALUTA INTEGER NOT NULL UNIQUE, KOD TEXT NOT NULL, NAZWA TEXT NOT NULL, KUPNO NUMERIC NOT NULL, SPRZEDAZ NUMERIC NOT NULL, PRIMARY KEY(ID_WALUTA))");
            // Moves the table created under 8 aside and recreates WALUTA with KOD, NAZWA, KUPNO
            // and SPRZEDAZ nullable. The INSERT lists no ID_WALUTA, so the key is left for the
            // database to assign. WALUTA_OLD is dropped only after the copy.
            Reorganization(9, "ALTER TABLE WALUTA RENAME TO WALUTA_OLD");
            Reorganization(9, "CREATE TABLE WALUTA (ID_WALUTA INTEGER NOT NULL UNIQUE, KOD TEXT, NAZWA TEXT, KUPNO NUMERIC, SPRZEDAZ NUMERIC, PRIMARY KEY(ID_WALUTA))");
            Reorganization(9, "INSERT INTO WALUTA (KOD, NAZWA, KUPNO, SPRZEDAZ) SELECT KOD, NAZWA, KUPNO, SPRZEDAZ FROM WALUTA_OLD");
            Reorganization(9, "DROP TABLE WALUTA_OLD");

            //Wysokosc szablonu
            Reorganization(11, "ALTER TABLE _VIEW ADD HEIGHT FLOAT");

        }

        /// <summary>
        /// Seeds setting defaults. PodpowiadanieDat is stored as its integer constant: Ostatnia for
        /// Wydatki and Aktualna for Dochody.
        /// </summary>
        protected override void SetDefaultSettings()
        {
            Settings.SetDefault("Aplikacja", "Waluta", "zł");
            Settings.SetDefault("Wydatki", "PodpowiadanieDat", PodpowiadanieDat.Ostatnia);
            Settings.SetDefault("Dochody", "PodpowiadanieDat", PodpowiadanieDat.Aktualna);
        }

        /// <summary>
        /// Iterator method, so nothing runs until the caller enumerates. Each step calls Nastepny
        /// on one shared WydatkiStaleAutomat, and while it returns true yields a fresh
        /// EditorWydatki primed through WydatekStaly with the current IdStale. A caller that stops
        /// early leaves the remaining entries unvisited.
        /// </summary>
        public override IEnumerable<Editor> StartEditors()
        {
            WydatkiStaleAutomat wydatkiStaleAutomat = new WydatkiStaleAutomat();
            while (wydatkiStaleAutomat.Nastepny())
            {
                EditorWydatki editorWydatki = new EditorWydatki();
                editorWydatki.WydatekStaly(wydatkiStaleAutomat.IdStale);
                yield return editorWydatki;
            }
        }
    }

    /// <summary>
    /// Grid over DOCHOD that opens EditorDochody. Its money captions carry the unit label read when
    /// the browser is constructed.
    /// </summary>
    public class BrowserDochody : Browser
    {
        public BrowserDochody()
           : base()
        {
            TableName = "DOCHOD";

            Title = "Dochody";
            ImageFileName = "dochody.png";

            Editor = typeof(EditorDochody);

            AddColumn("Data", "DATA", GridColumnType.Date, true, 0.00, true, 0.00);
            AddColumn("Źródło dochodu", "IDENTYFIKATOR", "ZRODLO", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("Portfel", "IDENTYFIKATOR", "PORTFEL", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("Opis", "OPIS", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("Kwota" + Biblioteka.JednostkaWaluta, "KWOTA", GridColumnType.Currency, true, 0.00, true, 0.00);
            // The sum footer over KWOTA uses the bare unit, not the bracketed caption form.
            AddSum("Suma dochodów", "KWOTA", Biblioteka.Waluta, "");

            AddGridPreviewAttachments("");

            // Side panels: a date tree built from DOCHOD.DATA, and lists of ZRODLO and PORTFEL
            // identifiers, each given the editor type of its own table.
            SetLeftTopTreeDate("Daty", "DATA", "DOCHOD", null, null);
            SetRightBottomTreeList("Źródła dochodów", "IDENTYFIKATOR", "ZRODLO", "", "", "zrodladochodow.png", typeof(EditorZrodlaDochodow));
            SetRightTopTreeList("Portfele", "IDENTYFIKATOR", "PORTFEL", "", "", "portfele.png", typeof(EditorPortfele));
        }
    }

    /// <summary>
    /// Form for one DOCHOD row. Source and wallet are chosen through their browsers and stored as
    /// ID_ZRODLO and ID_PORTFEL.
    /// </summary>
    public class EditorDochody : Editor
    {
        public EditorDochody()
           : base()
        {
            TableName = "DOCHOD";

            DescriptionColumnName = "OPIS";

            ImageFileName = "dochody.png";

            AddSection("Dane podstawowe");
            AddDataField("Data uzyskania dochodu", "DATA", EditorFieldType.Date, true);
            AddDataField("Źródło dochodu", "ID_ZRODLO", "ID_ZRODLO", "IDENTYFIKATOR", "ZRODLO", "", "", true, typeof(BrowserZrodlaDochodow), "ID_ZRODLO", false);
            AddDataField("Portfel", "ID_PORTFEL", "ID_PORTFEL", "IDENTYFIKATOR", "PORTFEL", "", "", true, typeof(BrowserPortfele), "ID_PORTFEL", false);
            AddDataField("Opis", "OPIS", EditorFieldType.LongText, false);
            AddDataField("Kwota" + Biblioteka.JednostkaWaluta, "KWOTA", EditorFieldType.Currency, true);

            SetSaveFields("ID_ZRODLO, ID_PORTFEL, DATA");

            AddSectionAttachments();
        }

        /// <summary>
        /// Pre-fills DATA with Now only when the Dochody setting equals PodpowiadanieDat.Aktualna.
        /// The fallback 0 matches no constant, so without a stored value DATA is left as the base
        /// editor set it.
        /// </summary>
        protected override void SetDefault()
        {
            if (Settings.ReadInt("Dochody", "PodpowiadanieDat", 0) == PodpowiadanieDat.Aktualna)
            {
                this["DATA"].Value = Now;
            }
        }
    }

    /// <summary>
    /// Calculator with no table. It scales a package price to a different package quantity.
    /// </summary>
    public class KalkulatorCen : Editor
    {
        public KalkulatorCen()
           : base()
        {
            Title = "Kalkulator hipotetycznych cen";

            ImageFileName = "kalkulatorcen.png";

            AddSection("Informacje o produkcie");
            AddDataField("Cena za opakowanie" + Biblioteka.JednostkaWaluta, "CENA", EditorFieldType.Currency);
            AddDataField("Ilość w opakowaniu", "ILOSC", EditorFieldType.Currency);
            AddDataField("Hipotetyczna ilość w opakowaniu", "NOWA_ILOSC", EditorFieldType.Currency);

            AddSeparator("Wynik");
            AddDataField("Cena za opakowanie o hipotetycznej ilości jednostek" + Biblioteka.JednostkaWaluta, "NOWA_CENA", EditorFieldType.CurrencyReadOnly);
        }
        /// <summary>
        /// Runs after any field change and recomputes the result from all three inputs. For
        /// example, CENA 5.00 for ILOSC 400 with NOWA_ILOSC 500 gives 5.00 × 500 / 400 = 6.25.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            // A zero ILOSC would divide by zero, so the result field is cleared instead of
            // computed.
            if (this["ILOSC"].AsDecimal != 0)
            {
                this["NOWA_CENA"].Value = this["CENA"].AsDecimal * this["NOWA_ILOSC"].AsDecimal / this["ILOSC"].AsDecimal;
            }
            else
            {
                this["NOWA_CENA"].Clear();
            }
        }
    }

    /// <summary>
    /// Calculator with no table. It derives fuel needed and trip cost from consumption per 100 km,
    /// distance and price per litre.
    /// </summary>
    public class KosztyPodrozy : Editor
    {
        public KosztyPodrozy()
           : base()
        {
            Title = "Koszty podróży samochodem";

            ImageFileName = "samochod.png";

            AddSection("Informacje o podróży");
            AddDataField("Średnie spalanie na 100 km [l]", "SREDNIA", EditorFieldType.Currency);
            AddDataField("Ilość kilometrów do przejechania [km]", "ILOSC", EditorFieldType.Currency);
            AddDataField("Cena za jeden litr paliwa" + Biblioteka.JednostkaWaluta, "CENA", EditorFieldType.Currency);

            AddSeparator("Wynik");
            AddDataField("Ilość potrzebnego paliwa [l]", "ZAPOTRZEBOWANIE", EditorFieldType.CurrencyReadOnly);
            AddDataField("Koszt przejazdu na zadanym odcinku" + Biblioteka.JednostkaWaluta, "KOSZT", EditorFieldType.CurrencyReadOnly);
        }

        /// <summary>
        /// Both results are recomputed on every change. For example, 6.5 l/100 km over 250 km gives
        /// 6.5 × 250 / 100 = 16.25 l, and at 6.00 per litre that costs 97.50.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            this["ZAPOTRZEBOWANIE"].Value = this["SREDNIA"].AsDecimal * this["ILOSC"].AsDecimal / 100;
            // KOSZT reads ZAPOTRZEBOWANIE back from its field, so this line must run after the one
            // above.
            this["KOSZT"].Value = this["ZAPOTRZEBOWANIE"].AsDecimal * this["CENA"].AsDecimal;
        }
    }

    /// <summary>
    /// Dropdown items for the installment type. The constants are the values stored in RODZAJ_RAT
    /// and compared in KalkulatorKredytowy.ValueChanged; Rowne is added first.
    /// </summary>
    public class KalkulatorKredytowyRodzajRat : Collection<DataFieldListItem>
    {
        public const int Malejace = 1;
        public const int Rowne = 2;

        public KalkulatorKredytowyRodzajRat()
            :base()
        {
            Add(new DataFieldListItem(Rowne, "Równe"));
            Add(new DataFieldListItem(Malejace, "Malejące"));
        }
    }

    /// <summary>
    /// Dropdown items for the unit of OKRES. The constants are compared in
    /// KalkulatorKredytowy.ValueChanged, where anything other than Miesiace counts as years.
    /// </summary>
    public class KalkulatorKredytowyRodzajOkresu : Collection<DataFieldListItem>
    {
        public const int Miesiace = 1;
        public const int Lata = 2;

        public KalkulatorKredytowyRodzajOkresu()
            :base()
        {
            Add(new DataFieldListItem(Miesiace, "Miesięcy"));
            Add(new DataFieldListItem(Lata, "Lat"));
        }
    }

    /// <summary>
    /// Loan calculator with no table. It defaults to a period in years and equal installments, and
    /// fills the first and last monthly installment and their total.
    /// </summary>
    public class KalkulatorKredytowy : Editor
    {
        public KalkulatorKredytowy()
            : base()
        {
            Title = "Kalkulator kredytowy";

            ImageFileName = "kredyt.png";

            AddSection("Informacje o kredycie");
            AddDataField("Kwota kredytu" + Biblioteka.JednostkaWaluta, "KAPITAL", EditorFieldType.Currency);
            AddDataField("Oprocentowanie [%]", "OPROCENTOWANIE", EditorFieldType.Currency);
            AddDataField("Okres kredytowania", "OKRES", EditorFieldType.Integer);
            AddDataField("", "RODZAJ_OKRESU", new KalkulatorKredytowyRodzajOkresu(), false, KalkulatorKredytowyRodzajOkresu.Lata);
            AddDataField("Rodzaj rat", "RODZAJ_RAT", new KalkulatorKredytowyRodzajRat(), false, KalkulatorKredytowyRodzajRat.Rowne);

            AddSeparator("Wynik");
            AddDataField("Rata w pierwszym miesiącu kredytowania" + Biblioteka.JednostkaWaluta, "RATA_POCZATKOWA", EditorFieldType.CurrencyReadOnly);
            AddDataField("Rata w ostatnim miesiącu kredytowania" + Biblioteka.JednostkaWaluta, "RATA_KONCOWA", EditorFieldType.CurrencyReadOnly);
            AddDataField("Suma rat przez cały okres kredytowania" + Biblioteka.JednostkaWaluta, "SUMA_RAT", EditorFieldType.CurrencyReadOnly);
        }

        /// <summary>
        /// Converts the period to months and the annual percentage to a monthly fraction, then
        /// simulates the loan month by month in decimal. It records the first and last month and
        /// accumulates interest and installment totals.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            // A zero period returns before any division by the month count, and the results
            // already shown stay unchanged.
            if (this["OKRES"].AsInt == 0)
            {
                return;
            }

            int Miesiace;

            // Any RODZAJ_OKRESU other than Miesiace is treated as years, so OKRES 3 becomes 36
            // months.
            if (this["RODZAJ_OKRESU"].AsInt == KalkulatorKredytowyRodzajOkresu.Miesiace)
            {
                Miesiace = this["OKRES"].AsInt;
            }
            else
            {
                Miesiace = this["OKRES"].AsInt * 12;
            }

            // Annual percent to monthly fraction: 6 becomes 6 / 12 / 100 = 0.005.
            decimal MiesieczneOprocentowanie = this["OPROCENTOWANIE"].AsDecimal / 12 / 100;
            decimal Kapital = this["KAPITAL"].AsDecimal; ;

            decimal SumaOdsetek = 0;
            decimal SumaRat = 0;

            // Declining installments use a fixed capital part, with interest charged on the
            // balance still owed. For example, 12000 over 12 months at 12% (0.01 monthly) gives a
            // first installment of 1000 + 120 = 1120, a last of 1000 + 10 = 1010, and 12780 in
            // total.
            if (this["RODZAJ_RAT"].AsInt == KalkulatorKredytowyRodzajRat.Malejace)
            {
                decimal RataKapitalowa = Kapital / Miesiace;

                for (int i = 1; i <= Miesiace; i++)
                {
                    decimal RataOdsetkowa = Kapital * MiesieczneOprocentowanie;
                    decimal Rata = RataKapitalowa + RataOdsetkowa;

                    // The balance is reduced only after this month's interest is taken, so
                    // interest always uses the balance at the start of the month.
                    Kapital = Kapital - RataKapitalowa;

                    SumaOdsetek += RataOdsetkowa;
                    SumaRat += Rata;

                    // For a one-month loan both conditions hold, so the first and last results get
                    // the same values.
                    if (i == 1)
                    {
                        this["RATA_POCZATKOWA_KAPITAL"].Value = RataKapitalowa;
                        this["RATA_POCZATKOWA_ODSETKI"].Value = RataOdsetkowa;
                        this["RATA_POCZATKOWA"].Value = Rata;
                    }
                    if (i == Miesiace)
                    {
                        this["RATA_KONCOWA_KAPITAL"].Value = RataKapitalowa;
                        this["RATA_KONCOWA_ODSETKI"].Value = RataOdsetkowa;
                        this["RATA_KONCOWA"].Value = Rata;
                    }
                }
            }
            else if(this["RODZAJ_RAT"].AsInt == KalkulatorKredytowyRodzajRat.Rowne)
            {
                decimal Rata;

                try
                {
                    // Annuity formula K·r(1+r)^n / ((1+r)^n − 1), computed in double because
                    // Math.Pow takes doubles. A zero rate would make the denominator 0, so it
                    // falls back to K / n. For example, 12000 over 12 months at 0.01 gives about
                    // 1066.19 per month and about 12794 in total.
                    Rata = MiesieczneOprocentowanie == 0 ? Kapital / Miesiace : (decimal)((double)Kapital * (((double)MiesieczneOprocentowanie * Math.Pow(1 + (double)MiesieczneOprocentowanie, Miesiace)) / (Math.Pow(1 + (double)MiesieczneOprocentowanie, Miesiace) - 1)));
                }
                catch (Exception)
                {
                    Rata = 0;
                }

                // Each month, interest is taken on the current balance and the rest of the fixed
                // Rata repays capital. Because Rata comes from double arithmetic, Kapital need not
                // end at exactly zero.
                for (int i = 1; i <= Miesiace; i++)
                {
                    decimal RataOdsetkowa = Kapital * MiesieczneOprocentowanie;
                    decimal RataKapitalowa = Rata - RataOdsetkowa;
                    
                    SumaOdsetek += RataOdsetkowa;
                    Kapital = Kapital - RataKapitalowa;
                    SumaRat += Rata;

                    if (i == 1)
                    {
                        this["RATA_POCZATKOWA_KAPITAL"].Value = RataKapitalowa;
                        this["RATA_POCZATKOWA_ODSETKI"].Value = RataOdsetkowa;
                        this["RATA_POCZATKOWA"].Value = Rata;
                    }
                    if (i == Miesiace)
                    {
                        this["RATA_KONCOWA_KAPITAL"].Value = RataKapitalowa;
                        this["RATA_KONCOWA_ODSETKI"].Value = RataOdsetkowa;
                        this["RATA_KONCOWA"].Value = Rata;
                    }
                }
            }

            // Totals are written after whichever branch ran. An RODZAJ_RAT matching neither
            // constant leaves both totals at zero.
            this["SUMA_ODSETEK"].Value = SumaOdsetek;
            this["SUMA_RAT"].Value = SumaRat;
        }
    }

    /// <summary>
    /// Tree over KATEGORIA keyed by IDENTYFIKATOR, with a limit detail and a BrowserWydatki preview
    /// grid.
    /// </summary>
    public class TreeKategorie : TreeCategory
    {
        public TreeKategorie()
           :base()
        {
            TableName = "KATEGORIA";
            ColumnName = "IDENTYFIKATOR";

            Title = "Kategorie wydatków";
            ImageFileName = "kategorie.png";

            Editor = typeof(EditorKategorie);

            AddDetail("Nazwa kategori", "IDENTYFIKATOR", GridColumnType.Text, true, true);
            AddDetail("Limit wydatków dla kategori" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", GridColumnType.Currency, true, true);

            AddGridPreview(new BrowserWydatki(), "");
        }
    }    

    /// <summary>
    /// Editor for KATEGORIA. ID_KATEGORIA_ID holds the parent's ID_KATEGORIA, and 0 means no
    /// parent.
    /// </summary>
    public class EditorKategorie : Editor
    {
        public EditorKategorie()
            : base()
        {
            TableName = "KATEGORIA";
            DescriptionColumnName = "IDENTYFIKATOR";

            ImageFileName = "kategorie.png";

            AddSection("Dane podstawowe");
            AddDataField("Kategoria nadrzędna", "ID_KATEGORIA_ID", "ID_KATEGORIA", "IDENTYFIKATOR", "KATEGORIA", "", "", false, null, "", false);

            AddDataField("Nazwa kategori", "IDENTYFIKATOR", EditorFieldType.String);
            AddDataField("Limit wydatków dla kategori" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", EditorFieldType.Currency);

			SetSaveFields("ID_KATEGORIA_ID");
        }

        /// <summary>
        /// Rejects a parent choice that would make the category hierarchy circular. Only Update is
        /// checked, so new records skip this validation.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            if (EditorMode == EditorMode.Update)
            {
                // Direct case: the category is chosen as its own parent.
                if (this["ID_KATEGORIA"].AsLong == this["ID_KATEGORIA_ID"].AsLong)
                {
                    message = "Kategoria nie może wskazywać kategorii nadrzędnej na samą siebie.";
                    return false;
                }

                // Walks up from the chosen parent with one SimpleSelect per level until a key of 0
                // is reached, and fails if any ancestor is the category being edited. For example,
                // editing 5 and choosing parent 7 whose parent is 5: the first lookup returns 5,
                // which matches, so the choice is rejected.
                for (long nadrzedna = this["ID_KATEGORIA_ID"].AsLong; nadrzedna != 0; )
                {
                    nadrzedna = Utils.ToLong(DataBase.SimpleSelect("ID_KATEGORIA_ID", "KATEGORIA", DataFunctions.WhereEquals("ID_KATEGORIA", nadrzedna), ""));
                    if (this["ID_KATEGORIA"].AsLong == nadrzedna)
                    {
                        message = "Kategoria nie może wskazywać kategorii podrzędnej względem siebie jako nadrzędnej.";
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// New categories start with 0, meaning no parent. That 0 is also the value that ends the
        /// ancestor walk above.
        /// </summary>
        protected override void SetDefault()
        {
            this["ID_KATEGORIA_ID"].Value = 0;
        }
    }

    /// <summary>
    /// Options for pre-filling dates in new entries. The constants are the stored setting values
    /// read by SetDefaultSettings and EditorDochody.SetDefault.
    /// </summary>
    public class PodpowiadanieDat : Collection<DataFieldListItem>
    {
        public const int Aktualna = 1;
        public const int Ostatnia = 2;

        public PodpowiadanieDat()
            :base()
        {
            Add(new DataFieldListItem(Aktualna, "Aktualna"));
            Add(new DataFieldListItem(Ostatnia, "Jak przy ostatnim wpisie"));
        }
    }

    /// <summary>
    /// Configuration form whose fields name setting section/key pairs. Aplikacja/Waluta feeds
    /// Biblioteka, and Dochody/PodpowiadanieDat feeds EditorDochody.SetDefault.
    /// </summary>
    public class ConfigurationBudzetDomowy : Configuration
    {
        public ConfigurationBudzetDomowy()
            : base()
        {
            AddSection("Dane ogólne");
            AddDataField("Waluta", "Aplikacja", "Waluta", EditorFieldType.String, false);
            AddDataField("Podpowiadanie dat dla nowych wydatków", "Wydatki", "PodpowiadanieDat", new PodpowiadanieDat(), false);
            AddDataField("Podpowiadanie dat dla nowych przychodów", "Dochody", "PodpowiadanieDat", new PodpowiadanieDat(), false);
            AddDataField("Adres e-mail", "Main", "Email", EditorFieldType.EMail, false);
        }
    }

    /// <summary>
    /// Grid over MIEJSCE with address and contact columns, a limit column and a BrowserWydatki
    /// preview.
    /// </summary>
    public class BrowserMiejscaWydatkow : Browser
    {
        public BrowserMiejscaWydatkow()
           : base()
        {
            TableName = "MIEJSCE";

            Title = "Miejsca wydatków";
            ImageFileName = "miejscawydatkow.png";

            Editor = typeof(EditorMiejscaWydatkow);

            AddColumn("Nazwa miejsca wydatków", "IDENTYFIKATOR", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("Ulica, nr budynku, nr lokalu", "ADRES", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("Kod pocztowy", "KOD", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("Miejscowość", "MIEJSCOWOSC", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("Telefon", "TELEFON", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("E-mail", "EMAIL", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("www", "WWW", GridColumnType.Text, true, 0.00, true, 0.00);
            AddColumn("Limit wydatków w tym miejscu" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", GridColumnType.Currency, true, 0.00, true, 0.00);

            AddGridPreview(new BrowserWydatki(), "");
        }
    }

    /// <summary>
    /// Form for one MIEJSCE row. Only IDENTYFIKATOR is marked required, and MIEJSCOWOSC can be
    /// filled automatically from the postcode.
    /// </summary>
    public class EditorMiejscaWydatkow : Editor
    {
        public EditorMiejscaWydatkow()
            : base()
        {
            TableName = "MIEJSCE";
            DescriptionColumnName = "IDENTYFIKATOR";

            ImageFileName = "miejscawydatkow.png";

            AddSection("Dane podstawowe");
            AddDataField("Nazwa miejsca wydatków", "IDENTYFIKATOR", EditorFieldType.String, true);
            AddDataField("Ulica, nr budynku, nr lokalu", "ADRES", EditorFieldType.String, false);
            AddDataField("Kod pocztowy", "KOD", EditorFieldType.PostCode, false);
            AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.Search, false);
            AddDataField("Telefon", "TELEFON", EditorFieldType.String, false);
            AddDataField("E-mail", "EMAIL", EditorFieldType.String, false);
            AddDataField("www", "WWW", EditorFieldType.String, false);
            AddDataField("Limit wydatków w tym miejscu" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", EditorFieldType.Currency);
        }

		/// <summary>
		/// Only changes to KOD trigger a lookup. Each change creates a new REST client and queries
		/// the code. A non-null result overwrites MIEJSCOWOSC with its City, even if the user typed
		/// one, while a null result leaves the field as it was.
		/// </summary>
		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);

			if (editorField.ColumnName == "KOD")
			{
				Galnevex.Library.WebServices.REST REST = new Galnevex.Library.WebServices.REST();

				Galnevex.Library.WebServices.PostCode Postcode = REST.PostCode(editorField.Value.ToString());

				if (Postcode != null)
					this["MIEJSCOWOSC"].Value = Postcode.City;
			}
		} 
    }

	/// <summary>
	/// Grid over PORTFEL. It adds SQL-computed money columns and a Transfery option, and previews
	/// expenses and incomes.
	/// </summary>
	public class BrowserPortfele : Browser
	{
		public BrowserPortfele()
		   : base()
		{
			TableName = "PORTFEL";

			Title = "Portfele";
			ImageFileName = "portfele.png";

			Editor = typeof(EditorPortfele);

			AddColumn("Nazwa portfela", "IDENTYFIKATOR", GridColumnType.Text, true, 0.00, true, 0.00);
			AddColumn("Opis", "OPIS", GridColumnType.Text, true, 0.00, true, 0.00);
			AddColumn("Powiązanie z kontem", "JESTKONTO", GridColumnType.Boolean, true, 0.00, true, 0.00);
			AddColumn("Numer konta", "KONTO", GridColumnType.Text, true, 0.00, true, 0.00);
			AddColumn("Nazwa banku", "BANK", GridColumnType.Text, true, 0.00, true, 0.00);
			// Outgoing money is expenses plus transfers out of the wallet; the next column,
			// incoming, is incomes plus transfers in. SQLite's TOTAL yields 0.0 rather than NULL
			// when no rows match, so a sum still produces a number for a wallet with no transfers.
			AddColumn(0, "Wydatki" + Biblioteka.JednostkaWaluta, "(SELECT TOTAL(KWOTA) FROM WYDATEK WHERE ID_PORTFEL = PORTFEL.ID_PORTFEL) + (SELECT TOTAL(KWOTA) FROM TRANSFER WHERE ID_PORTFEL_ZRODLOWY = PORTFEL.ID_PORTFEL)", "WYDATKI", GridColumnType.Currency, true, 0.00, true, 0.00);
			AddColumn(0, "Dochody" + Biblioteka.JednostkaWaluta, "(SELECT TOTAL(KWOTA) FROM DOCHOD WHERE ID_PORTFEL = PORTFEL.ID_PORTFEL) + (SELECT TOTAL(KWOTA) FROM TRANSFER WHERE ID_PORTFEL_DOCELOWY = PORTFEL.ID_PORTFEL)", "DOCHODY", GridColumnType.Currency, true, 0.00, true, 0.00);
			// Available is incoming minus outgoing. For example, income 3000 and a transfer in of
			// 500, against expenses of 1200 and a transfer out of 300, give 3500 − 1500 = 2000.
			AddColumn(0, "Dostępne środki" + Biblioteka.JednostkaWaluta, "(SELECT TOTAL(KWOTA) FROM DOCHOD WHERE ID_PORTFEL = PORTFEL.ID_PORTFEL) + (SELECT TOTAL(KWOTA) FROM TRANSFER WHERE ID_PORTFEL_DOCELOWY = PORTFEL.ID_PORTFEL) - (SELECT TOTAL(KWOTA) FROM WYDATEK WHERE ID_PORTFEL = PORTFEL.ID_PORTFEL) - (SELECT TOTAL(KWOTA) FROM TRANSFER WHERE ID_PORTFEL_ZRODLOWY = PORTFEL.ID_PORTFEL)", "DOSTEPNE", GridColumnType.Currency, true, 0.00, true, 0.00);
			AddColumn("Limit wydatków dla portfela" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", GridColumnType.Currency, true, 0.00, true, 0.00);

			AddOption(typeof(BrowserTransfery), OptionActions.FilteredAdd, "Transfery", "transfery.png", "", "", "", false);

			AddGridPreview(new BrowserWydatki(), "");
			AddGridPreview(new BrowserDochody(), "");
		}
	}

	/// <summary>
	/// Form for one PORTFEL row. BANK can be filled automatically from the account number.
	/// </summary>
	public class EditorPortfele : Editor
	{
		public EditorPortfele()
			: base()
		{
			TableName = "PORTFEL";
			DescriptionColumnName = "IDENTYFIKATOR";

			ImageFileName = "portfele.png";

			AddSection("Dane podstawowe");
			AddDataField("Nazwa portfela", "IDENTYFIKATOR", EditorFieldType.String, true);
			AddDataField("Opis", "OPIS", EditorFieldType.String, false);
			AddDataField("Powiązanie z kontem", "JESTKONTO", EditorFieldType.Boolean, false);
			AddDataField("Numer konta", "KONTO", EditorFieldType.String, false);
			AddDataField("Nazwa banku", "BANK", EditorFieldType.String, false);
			AddDataField("Limit wydatków dla portfela" + Biblioteka.JednostkaWaluta, "LIMIT_WYDATKOW", EditorFieldType.Currency);
		}

		/// <summary>
		/// A lookup runs only when KONTO changes to a non-empty value, so clearing the field makes
		/// no call. A non-null result overwrites BANK with its Bank value.
		/// </summary>
		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);

			if (editorField.ColumnName == "KONTO" && editorField.Value.ToString().Length > 0)
			{
				Galnevex.Library.WebServices.REST REST = new Galnevex.Library.WebServices.REST();

				Galnevex.Library.WebServices.IBAN IBAN = REST.IBAN(editorField.Value.ToString());

				if (IBAN != null)
					this["BANK"].Value = IBAN.Bank;
			}
		}
	}
}
