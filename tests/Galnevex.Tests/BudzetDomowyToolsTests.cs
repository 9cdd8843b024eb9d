/*
 * Tests cover reminders, period reports with their charts and prints, the currency-rate window,
 * the loan calculator, configuration, print margins and user permissions, all driven through the
 * program's own classes. The report tests open a new database filled with fixed March 2024 data
 * that also holds rows just outside that month. Printing and chart tests rely on the WinForms
 * report factory set in the static constructor and on the image print driver they install.
 * Settings written to the shared store, such as the services address and the print margin, change
 * what windows opened afterwards show.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using Galnevex.Library.Data;
using Galnevex.Library.WebServices;
using Xunit;
using BD = Galnevex.BudzetDomowy.Data;

namespace Galnevex.Tests
{
    /// <summary>
    /// Budżet Domowy: Przypomnienia, Zestawienia, Dodatki (Kursy walut NBP, Kalkulator kredytowy) i Konfiguracja przez klasy programu.
    /// Kursy walut pytają zastępczy serwer stubs/services.py (uruchamia go test.sh na porcie GALNEVEX_HTTP).
    /// </summary>
    [Collection("DataBase")]
    public class BudzetDomowyToolsTests
    {
        /// <summary>
        /// Runs once, before any test here, so every report the program creates uses the WinForms
        /// implementation needed for charts and printing.
        /// </summary>
        static BudzetDomowyToolsTests()
        {
            Reports.NewReport = () => new Galnevex.WinForms.Report();
        }

        /// <summary>
        /// Adds the reminder through its editor, just as the window does, and returns the new id.
        /// </summary>
        private static long AddReminder(DateTime date, string description, bool enabled)
        {
            EditorReminder editor = new EditorReminder();
            editor.Insert();
            editor["DATE"].Value = date;
            editor["DESCRIPTION"].Value = description;
            editor["ENABLED"].Value = enabled;
            editor.Commit();
            return editor.Id;
        }

        /// <summary>
        /// Each case gives the period and the expected shift from today in days and months.
        /// </summary>
        [Theory]
        [InlineData(ReminderPeriod.ZaTydzien, 7, 0)]
        [InlineData(ReminderPeriod.ZaMiesiac, 0, 1)]
        public void ReminderAddedInEditorPopsUpWhenDueAndIsMovedByThePeriodChosen(int period, int days, int months)
        {
            TestDataBase.ConnectBudzetDomowy();
            // The enabled reminder two days overdue is the only one due. The disabled one is
            // skipped, and tomorrow's is not yet due.
            long id = AddReminder(DateTime.Today.AddDays(-2), "Zapłacić za prąd", true);
            AddReminder(DateTime.Today, "Wyłączone", false);
            AddReminder(DateTime.Today.AddDays(1), "Jutro", true);

            Browser browser = new BrowserReminder();
            browser.Open();
            Assert.Equal(3, browser.DataTable.Rows.Count);

            Reminder reminder = new Reminder();
            Assert.True(reminder.Next());
            Assert.Equal("Zapłacić za prąd", reminder.Description);
            // Saving with the period's next date moves the reminder, so no other reminder is due.
            reminder.Save(ReminderPeriod.GetNextDate(period), true);
            Assert.False(reminder.Next());

            Assert.Equal(DateTime.Today.AddDays(days).AddMonths(months).ToString("yyyy-MM-dd"), DataBase.SimpleSelect("DATE", "_REMINDER", DataFunctions.WhereIdentity("_REMINDER", id)));
            // A fresh Reminder also finds nothing, so the moved date must have been stored in the
            // database.
            Assert.False(new Reminder().Next());
        }

        /// <summary>Nowa baza z wydatkami i dochodami około marca 2024 i raport o tytule otwarty dla marca 2024</summary>
        private static BD.ReportsBudzetDomowy OpenMarchReport(string title, int sort, int direction)
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            // Rows dated 2024-02-29, 2024-04-01 and 2024-04-05 lie outside March. Their amounts of
            // 999 would show up in any sum that leaks.
            DataBase.Command(@"INSERT INTO MIEJSCE (ID_MIEJSCE, IDENTYFIKATOR) VALUES (1, 'Biedronka'), (2, 'Tauron'), (3, 'Orlen');
                INSERT INTO ZRODLO (ID_ZRODLO, IDENTYFIKATOR) VALUES (1, 'Praca');
                INSERT INTO WYDATEK (ID_WYDATEK, DATA, ID_MIEJSCE, KWOTA) VALUES
                    (1, '2024-03-02', 1, 120.5), (2, '2024-03-10', 2, 300), (3, '2024-03-20', 1, 79.5), (4, '2024-03-31', 3, 50), (5, '2024-04-01', 3, 999), (6, '2024-02-29', 2, 999);
                INSERT INTO DOCHOD (ID_DOCHOD, DATA, ID_ZRODLO, KWOTA) VALUES (1, '2024-03-05', 1, 4000), (2, '2024-04-05', 1, 999)");
            BD.ReportsBudzetDomowy reports = new BD.ReportsBudzetDomowy();
            // The report is chosen by the position of its title in Reports.ReportsList.
            reports.CurrentReportIndex = Array.IndexOf(Reports.ReportsList, title);
            reports.BeginDate = new DateTime(2024, 3, 1);
            reports.EndDate = new DateTime(2024, 3, 31);
            reports.Sort = sort;
            reports.Direction = direction;
            reports.Open();
            return reports;
        }

        [Fact]
        public void ReportSortedByValueDescendingHasItsSumChartAndPrint()
        {
            BD.ReportsBudzetDomowy reports = OpenMarchReport("Wydatki według miejsc", 1, 1);
            // Sort 1 with direction 1 orders the places by total, descending. Tauron totals 300,
            // Biedronka 120.5 + 79.5 = 200 and Orlen 50, for a sum of 550.
            Assert.Equal(new[] { "Tauron", "Biedronka", "Orlen" }, reports.Report.DataTable.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            Assert.Equal(550m, reports.Sum);
            Assert.Equal("zł", reports.Unit);

            Bitmap chart = new Bitmap(800, 600);
            reports.Report.PrepareChart(chart, 800, 600);
            // Passes if any pixel across row 450 of the chart has green above both red and blue by
            // more than 40.
            Assert.Contains(Enumerable.Range(0, 800).Select(x => chart.GetPixel(x, 450)), pixel => pixel.G > pixel.R + 40 && pixel.G > pixel.B + 40);

            PrintImageDriver.Instance = new Galnevex.WinForms.PrintImageDriverImage();
            // Rendering the report print gives exactly one page image.
            Assert.Single(reports.PrintItem.CreatePrint().Render(false));
        }

        [Fact]
        public void ReportSumCoversOnlyThePeriod()
        {
            // March income minus expenses is 4000 − 550 = 3450. The 999 rows outside March are not
            // counted.
            Assert.Equal(3450m, OpenMarchReport("Oszczędności według miesięcy", 0, 0).Sum);
        }

        [Fact]
        public void PreviousMonthPeriodSetsTheDatesOfTheReport()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            BD.ReportsBudzetDomowy reports = new BD.ReportsBudzetDomowy();
            DateTime begin = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            // Period 5 is listed as "Poprzedni miesiąc". It sets the first and last day of the
            // previous month.
            reports.Period = 5;
            Assert.Equal("Poprzedni miesiąc", reports.PeriodList[reports.Period]);
            Assert.Equal(begin, reports.BeginDate);
            Assert.Equal(begin.AddMonths(1).AddDays(-1), reports.EndDate);
            // Once the end date no longer matches that preset, Period changes to 7.
            reports.EndDate = reports.EndDate.AddDays(-1);
            Assert.Equal(7, reports.Period);
        }

        private static string Information(View view, string text)
        {
            // Single throws unless exactly one information entry has the given text.
            return Enumerable.Range(0, view.Informations.Count).Select(i => view.Informations[i]).Single(information => information.Text == text).Value;
        }

        [Fact]
        public void KursyWalutMoveBetweenDaysAndShowNoRatesAtTheWeekend()
        {
            TestDataBase.ConnectBudzetDomowy();
            Settings.WriteString("WebServices", "Url", TestDataBase.ServicesUrl);
            // 2024-01-06 is a Saturday, so the window starts on a day with no rates.
            Settings.WriteDate("Waluty", "Data", new DateTime(2024, 1, 6));
            // The window class is created by name through reflection on the program assembly.
            Browser browser = (Browser)Activator.CreateInstance(typeof(BD.BudzetDomowy).Assembly.GetType("Galnevex.BudzetDomowy.Data.BrowserWaluty"));
            browser.Open();
            Assert.Equal("Brak notowań", Information(browser, "Numer tabeli kursowej"));
            Assert.Empty(browser.DataTable.Rows.Cast<DataRow>());

            // "Poprzedni" moves back to Friday 2024-01-05, which has a table with 13 rates.
            browser.Options.Single(option => option.Caption == "Poprzedni").OnClick(null, EventArgs.Empty);

            Assert.Equal("2024-01-05", Information(browser, "Data"));
            Assert.Equal("005/C/NBP/2024", Information(browser, "Numer tabeli kursowej"));
            Assert.Equal(13, browser.DataTable.Rows.Count);
            // The expected USD bid and ask come from the REST client asking the same service, so
            // the window must show exactly what the client returns.
            RateC usd = new REST().NBPC(new DateTime(2024, 1, 5)).rates.Single(rate => rate.Code == "USD");
            DataRow row = browser.DataTable.Select("KOD = 'USD'").Single();
            Assert.Equal((usd.Bid, usd.Ask), (Utils.ToDecimal(row["KUPNO"]), Utils.ToDecimal(row["SPRZEDAZ"])));
            // "Nastepny" moves forward to the Saturday again, stores that date in the settings and
            // empties the grid.
            browser.Options.Single(option => option.Caption == "Nastepny").OnClick(null, EventArgs.Empty);
            Assert.Equal("2024-01-06", Settings.ReadString("Waluty", "Data"));
            Assert.Empty(browser.DataTable.Rows.Cast<DataRow>());
        }

        [Fact]
        public void KursyWalutWindowShowsTheRatesWithTheirFourDecimals()
        {
            // Runs the currency window in a separate AppDomain and reads the value it reports for
            // "huf". The finally block unloads the domain even when the assertion fails.
            AppDomain domain = BackupTests.Run("Waluty", BackupTests.NewFolder());
            try
            {
                Assert.Equal("0.0116", domain.GetData("huf"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void KalkulatorKredytowyWithoutInterestSplitsTheLoanIntoEqualInstalments()
        {
            TestDataBase.Open(TestDataBase.BudzetDomowy);
            Editor editor = new BD.KalkulatorKredytowy();
            editor.Open();
            // With no interest, equal instalments of 12000 in total come out at 1000 each. That
            // means OKRES "1" gives twelve instalments.
            foreach (var (column, value) in new (string, object)[] { ("KAPITAL", "12000"), ("OPROCENTOWANIE", "0"), ("RODZAJ_RAT", BD.KalkulatorKredytowyRodzajRat.Rowne), ("OKRES", "1") })
                editor[column].Value = value;
            Assert.Equal(new[] { 1000m, 1000m, 12000m }, new[] { "RATA_POCZATKOWA", "RATA_KONCOWA", "SUMA_RAT" }.Select(column => Math.Round(editor[column].AsDecimal, 2)));
        }

        [Fact]
        public void ConfigurationSettingsTakeEffectInNewWindowsReportsAndPrints()
        {
            TestDataBase.ConnectBudzetDomowy();
            Configuration configuration = new BD.ConfigurationBudzetDomowy();
            configuration.Update(0);
            Assert.True(configuration["Printer.FillHeaders"].AsBoolean);
            configuration["Aplikacja.Waluta"].Value = "PLN";
            configuration["Wydatki.PodpowiadanieDat"].Value = BD.PodpowiadanieDat.Aktualna;
            // An address without "@" makes validation fail, and the failing column is reported as
            // Main.Email.
            configuration["Main.Email"].Value = "jan.example.com";
            string message, columnName;
            Assert.False(configuration.Validate(out message, out columnName));
            Assert.Equal("Main.Email", columnName);
            configuration["Main.Email"].Value = "jan@example.com";
            Assert.True(configuration.Validate(out message, out columnName));
            configuration.Commit();

            // Windows, reports and editors created after Commit use the new currency and the date
            // hint that gives today's date.
            Assert.Equal("Kwota [PLN]", new BD.BrowserDochody().GridColumns["KWOTA"].Caption);
            Assert.Equal("PLN", new BD.ReportsBudzetDomowy().Unit);
            BD.EditorWydatki wydatek = new BD.EditorWydatki();
            wydatek.Insert();
            Assert.Equal(DateTime.Today, Utils.ToDateTime(wydatek["DATA"].Value).Date);
            wydatek.Rollback();
        }

        [Fact]
        public void TopMarginOfPrintStyleMovesThePrintDown()
        {
            TestDataBase.ConnectBudzetDomowy();
            PrintImageDriver.Instance = new Galnevex.WinForms.PrintImageDriverImage();
            AddReminder(DateTime.Today, "Zapłacić za prąd", true);
            // Renders the first page of the reminder print in a new window, so the current margin
            // setting is read, and returns the first row of pixels with a red channel below 128.
            Func<int> firstInkedRow = () =>
            {
                Browser browser = new BrowserReminder();
                browser.Open();
                Bitmap page = (Bitmap)browser.PrintItems.MainPrint.CreatePrint().Render(false)[0];
                return Enumerable.Range(0, page.Height).First(y => Enumerable.Range(0, page.Width).Any(x => page.GetPixel(x, y).R < 128));
            };
            Settings.WriteString("Printer", "MarginTop", "5");
            int near = firstInkedRow();
            Settings.WriteString("Printer", "MarginTop", "30");
            int far = firstInkedRow();
            // Raising the top margin from 5 to 30 must move the first inked row down by at least
            // 20 pixels.
            Assert.InRange(far - near, 20, 2000);
        }

        [Fact]
        public void NewUserGetsPermissionsAndLosesDeleteWhenSwitchedOff()
        {
            TestDataBase.ConnectBudzetDomowy();
            Configuration configuration = new BD.ConfigurationBudzetDomowy();
            // The user editor is owned by a user grid that belongs to the configuration.
            EditorUsers users = new EditorUsers { OwnerView = new GridUsers(configuration) };
            users.Insert();
            users["USERNAME"].Value = "jan";
            users["ACTIVE"].Value = true;
            users.Commit();

            GridPermissions permissions = new GridPermissions { MasterTableName = "_USER", FilterId = users.Id };
            permissions.Open();
            // A newly added user has four permission rows.
            Assert.Equal(4, permissions.DataTable.Rows.Count);
            permissions.Id = Utils.ToLong(DataBase.SimpleSelect("ID__PERMISSION", "_PERMISSION", DataFunctions.And(DataFunctions.WhereEquals("ID__USER", users.Id), DataFunctions.WhereEquals("NAME", "DELETE"))));
            // Calling EnableChange on the user's DELETE permission row switches it off, as the
            // login checks below show.
            permissions.EnableChange(null, EventArgs.Empty);

            // Login without arguments fails here. The new user then logs in with an empty password
            // and keeps insert and update but not delete.
            Assert.False(UserContext.Login());
            Assert.True(UserContext.Login("jan", ""));
            Assert.True(UserContext.IsInsertPermission && UserContext.IsUpdatePermission);
            Assert.False(UserContext.IsDeletePermission);
        }
    }
}
