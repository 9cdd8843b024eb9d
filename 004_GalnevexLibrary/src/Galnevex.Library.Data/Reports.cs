/*
 * Holds the list of reports a view registers through AddReport, the selected report, the period
 * dates and the sort settings, and restores and saves them per user through Settings. Open pushes
 * the dates and sort settings into the current Report and reads it. Sum, Unit and CreatePrint then
 * work on that report's DataTable, which has the description in column 0 and the value in column
 * 1. The period is kept only as BeginDate and EndDate. Its index is worked out again on each read
 * by matching those dates against the presets for today.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library.Printer;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Zestawienia: lista raportów, okres, sortowanie, suma i wydruk bieżącego raportu
    /// </summary>
    public class Reports : Base
    {
        /// <summary>
        /// This is the index of "Dowolny okres" in PeriodList, and it is one more than the last
        /// preset that GetPeriod handles.
        /// </summary>
        private const int AnyPeriod = 7;

        /// <summary>
        /// The array is static, so it holds the titles of the most recently built instance. Each
        /// constructor empties it, and AddReport grows it.
        /// </summary>
        private static object[] reportsList = new object[0];
        private Collection<Report> reports;
        private int currentReportIndex;
        private DateTime beginDate;
        private DateTime endDate;
        private int sort;
        private int direction;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public Reports()
        {
            Title = "Zestawienia";
            reportsList = new object[0];
            reports = new Collection<Report>();

            currentReportIndex = Settings.ReadUserInt(Name, "CurrentReportIndex", 0);
            sort = Settings.ReadUserInt(Name, "Sort", 0);
            direction = Settings.ReadUserInt(Name, "Direction", 0);
            // The setter fills the dates for preset indexes. For the default 2, that is the
            // current month. A saved 7 leaves the dates untouched, so they are loaded from the
            // stored custom range below.
            Period = Settings.ReadUserInt(Name, "Period", 2);
            if (Period == AnyPeriod)
            {
                beginDate = Utils.ToDateTime(Settings.ReadUserString(Name, "BeginDate", Utils.ToDateString(DateTime.Today)));
                endDate = Utils.ToDateTime(Settings.ReadUserString(Name, "EndDate", Utils.ToDateString(DateTime.Today)));
            }
        }

        /// <summary>
        /// Funkcja tworząca raport rysowany przez warstwę graficzną (ustawiana przez program przy starcie)
        /// </summary>
        public static Func<Report> NewReport { get; set; }

        /// <summary>
        /// Tytuły raportów ostatnio utworzonych zestawień
        /// </summary>
        public static object[] ReportsList
        {
            get { return reportsList; }
        }

        /// <summary>
        /// Nazwy okresów
        /// </summary>
        public object[] PeriodList
        {
            get { return new object[] { "Dzisiaj", "Bieżący tydzień", "Bieżący miesiąc", "Bieżący kwartał", "Bieżący rok", "Poprzedni miesiąc", "Poprzedni rok", "Dowolny okres" }; }
        }

        /// <summary>
        /// Indeks bieżącego raportu
        /// </summary>
        public int CurrentReportIndex
        {
            get { return currentReportIndex; }
            set { currentReportIndex = value; }
        }

        /// <summary>
        /// Bieżący raport
        /// </summary>
        public Report Report
        {
            // currentReportIndex must fall inside the reports added so far. A restored index
            // greater than the last report index makes the indexer throw.
            get { return reports[currentReportIndex]; }
        }

        /// <summary>
        /// Początek okresu
        /// </summary>
        public DateTime BeginDate
        {
            get { return beginDate; }
            // The time part is dropped so that the dates can equal the midnight values GetPeriod
            // produces, which the Period getter relies on.
            set { beginDate = value.Date; }
        }

        /// <summary>
        /// Koniec okresu
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value.Date; }
        }

        /// <summary>
        /// Okres: indeks w PeriodList, do którego pasują daty; ustawienie okresu ustawia daty
        /// </summary>
        public int Period
        {
            get
            {
                // Each preset is checked in order against today, so a saved range keeps matching a
                // preset only while today still yields the same dates. For example, the range 1 to
                // 31 of this month gives 2.
                for (int period = 0; period < AnyPeriod; period++)
                {
                    DateTime begin;
                    DateTime end;
                    GetPeriod(period, out begin, out end);
                    if (begin == beginDate && end == endDate)
                    {
                        return period;
                    }
                }

                return AnyPeriod;
            }
            set
            {
                // Values of 7 or more keep the current dates. Any other value reaches GetPeriod,
                // where unlisted indexes fall to its default branch.
                if (value < AnyPeriod)
                {
                    GetPeriod(value, out beginDate, out endDate);
                }
            }
        }

        /// <summary>
        /// Sortowanie: 0 - po opisie pozycji, 1 - po wartości
        /// </summary>
        public int Sort
        {
            get { return sort; }
            set { sort = value; }
        }

        /// <summary>
        /// Kierunek sortowania: 0 - rosnąco, 1 - malejąco
        /// </summary>
        public int Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        /// <summary>
        /// Suma wartości bieżącego raportu
        /// </summary>
        public decimal Sum
        {
            get
            {
                decimal sum = 0;
                // An empty table gives 0. Only column 1 is added up.
                foreach (DataRow dataRow in Report.DataTable.Rows)
                {
                    sum += Utils.ToDecimal(dataRow[1]);
                }

                return sum;
            }
        }

        /// <summary>
        /// Jednostka wartości bieżącego raportu (z nawiasu kwadratowego w tytule kolumny wartości)
        /// </summary>
        public string Unit
        {
            get
            {
                string title = Report.ValueColumnTitle;
                // For "Kwota [zł]", '[' is at 6 and ']' is at 9, so Substring(7, 2) returns "zł".
                // A missing bracket, or a ']' placed before '[', returns "".
                int begin = title.LastIndexOf('[');
                int end = title.LastIndexOf(']');

                return begin >= 0 && end > begin ? title.Substring(begin + 1, end - begin - 1) : "";
            }
        }

        /// <summary>
        /// Wydruk bieżącego raportu
        /// </summary>
        public PrintItem PrintItem
        {
            // A new PrintItem is made on every read, so it takes the title of the report that is
            // current at that moment.
            get { return new PrintItem(Report.Title, CreatePrint); }
        }

        /// <summary>
        /// Metoda dodająca raport
        /// </summary>
        /// <param name="title">Tytuł raportu</param>
        /// <param name="query">Zapytanie SQL z datami okresu %BEGIN_DATE% i %END_DATE%</param>
        /// <param name="descriptionColumnTitle">Tytuł kolumny z opisem pozycji</param>
        /// <param name="valueColumnTitle">Tytuł kolumny z wartością</param>
        public void AddReport(string title, string query, string descriptionColumnTitle, string valueColumnTitle)
        {
            // NewReport has to be assigned before the first call, because invoking a null delegate
            // throws.
            Report report = NewReport();
            report.Title = title;
            report.Query = query;
            report.DescriptionColumnTitle = descriptionColumnTitle;
            report.ValueColumnTitle = valueColumnTitle;
            reports.Add(report);

            // The array is kept parallel to reports, so entry i is the title of reports[i].
            Array.Resize(ref reportsList, reports.Count);
            reportsList[reports.Count - 1] = title;
        }

        /// <summary>
        /// Metoda odczytująca bieżący raport z bazy danych
        /// </summary>
        public void Open()
        {
            // The state has to be copied into the report before Open, because the report reads
            // with its own DateBegin, DateEnd, Sort and Direction.
            Report.DateBegin = beginDate;
            Report.DateEnd = endDate;
            Report.Sort = sort;
            Report.Direction = direction;
            Report.Open();
        }

        /// <summary>
        /// Metoda zapisująca ustawienia zestawień
        /// </summary>
        public void SaveSettings()
        {
            Settings.WriteUserInt(Name, "CurrentReportIndex", currentReportIndex);
            // The derived index is stored, and the dates are always stored too. The constructor
            // reads the dates back only when this index is 7.
            Settings.WriteUserInt(Name, "Period", Period);
            Settings.WriteUserString(Name, "BeginDate", Utils.ToDateString(beginDate));
            Settings.WriteUserString(Name, "EndDate", Utils.ToDateString(endDate));
            Settings.WriteUserInt(Name, "Sort", sort);
            Settings.WriteUserInt(Name, "Direction", direction);
        }

        /// <summary>
        /// Metoda tworząca wydruk bieżącego raportu
        /// </summary>
        /// <param name="printManager">Manager druku</param>
        public void CreatePrint(PrintManager printManager)
        {
            PrintFunctions printFunctions = CreatePrintFunctions(printManager);
            printManager.Title = Report.Title;

            // The column headings go into a header table, which is passed to AddHeader below. The
            // widths 70 and 30 add up to the 100 used for the titles.
            PrintTable colTable = printFunctions.Table();
            colTable.NewRow();
            colTable.Add(printFunctions.Text(Report.DescriptionColumnTitle, 70, (float)0.5, TextAlignment.Center, TextStyle.Bold, 9), printFunctions.Fill);
            colTable.Add(printFunctions.Text(Report.ValueColumnTitle, 30, (float)0.5, TextAlignment.Center, TextStyle.Bold, 9), printFunctions.Fill);
            colTable.Close();

            PrintTable detTable = printFunctions.Table();
            foreach (DataRow dataRow in Report.DataTable.Rows)
            {
                detTable.NewRow();
                // Date values are printed in date format, and anything else through ToString.
                detTable.Add(printFunctions.Text(dataRow[0] is DateTime ? Utils.ToDateString(dataRow[0]) : dataRow[0].ToString(), 70, (float)0.5, TextAlignment.Left, TextStyle.Normal, 9));
                detTable.Add(printFunctions.Text(Utils.ToCurrencyString(dataRow[1], 2), 30, (float)0.5, TextAlignment.Right, TextStyle.Normal, 9));
            }

            // A bold closing row carries the total, and the unit taken from the value column title
            // is added only there.
            detTable.NewRow();
            detTable.Add(printFunctions.Text("Suma", 70, (float)0.5, TextAlignment.Left, TextStyle.Bold, 9));
            detTable.Add(printFunctions.Text(Utils.ToCurrencyString(Sum, 2) + " " + Unit, 30, (float)0.5, TextAlignment.Right, TextStyle.Bold, 9));
            detTable.Close();

            printManager.AddHeader(printFunctions.HeaderLarge(Report.Title, 100));
            printManager.AddHeader(printFunctions.HeaderSmall("Okres od " + Utils.ToDateString(beginDate) + " do " + Utils.ToDateString(endDate), 100));
            printManager.AddHeader(printFunctions.Space());
            printManager.AddHeader(colTable);
            printManager.Add(detTable);
        }

        private void GetPeriod(int period, out DateTime begin, out DateTime end)
        {
            DateTime today = DateTime.Today;

            switch (period)
            {
                case 0:
                    begin = today;
                    end = today;
                    break;
                case 1:
                    // The week starts on Monday. On Sunday (0), (0+6)%7 is 6, so the week goes
                    // back six days. On Wednesday (3), the result is 2, so it goes back two days.
                    // The end is the Sunday six days after the start.
                    begin = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
                    end = begin.AddDays(6);
                    break;
                case 2:
                    begin = new DateTime(today.Year, today.Month, 1);
                    // The first day of the next month minus one day is the last day of the current
                    // month, whatever its length.
                    end = begin.AddMonths(1).AddDays(-1);
                    break;
                case 3:
                    // The start is the first day of the month that Utils maps from the quarter of
                    // today's month. The end is three months later minus one day.
                    begin = new DateTime(today.Year, Utils.QuarterToMonth(Utils.MonthToQuarter(today.Month)), 1);
                    end = begin.AddMonths(3).AddDays(-1);
                    break;
                case 4:
                    begin = new DateTime(today.Year, 1, 1);
                    end = new DateTime(today.Year, 12, 31);
                    break;
                case 5:
                    // On 15 March this gives 1 February to the last day of February.
                    begin = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
                    end = begin.AddMonths(1).AddDays(-1);
                    break;
                // Index 6 and any index not listed give the whole previous calendar year.
                default:
                    begin = new DateTime(today.Year - 1, 1, 1);
                    end = new DateTime(today.Year - 1, 12, 31);
                    break;
            }
        }
    }
}
