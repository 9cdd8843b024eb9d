/*
 * Browses accounting entries one period at a time: a month, a quarter or a year, filtered on
 * FilterColumnName. Create builds the toolbar: previous and next buttons, a year picker with month
 * or quarter sub-menus, an optional lock toggle, and sums for currency columns. OpenGrid turns the
 * current Year, month and quarter into where clauses and status text. Save stores the selection in
 * settings, and the TableName setter reads it back. The lock toggle and Delete use an
 * AccountingPeriod of TypeOfPeriod, and in yearly mode FilterColumnName holds a plain year value
 * rather than a date.
 */
using System;
using Galnevex.Library.Printer;

namespace Galnevex.Library.Data
{
    public class AccountingView : Browser
    {
        private AccountingViewPeriod accountingViewPeriod;
        private AccountingPeriod accountingPeriod;
        private bool canClose = true;
        private Option optionClose;
        private Options optionsPeriod;
        private int month, quarter;
        private int period;
        private int typeOfPeriod;

        /// <summary>
        /// Hides the base property, so the base browser does not see this value.
        /// </summary>
        public new string FilterColumnName { get; set; }

        public int Year { get; set; }

        protected override void Create()
        {
            base.Create();

            accountingPeriod = new AccountingPeriod(typeOfPeriod);

            AddOption(PrevClick, "Poprzedni", "back.png", "Poprzedni", "", "Kliknij, aby przejść do poprzedniego okresu");

            if (accountingViewPeriod == AccountingViewPeriod.Yearly)
            {
                optionsPeriod = new Options();
                // In yearly mode the filter column already holds the year, so MIN and MAX give the
                // range of years the picker offers.
                int minYear = Utils.ToInt(DataFunctions.Min(FilterColumnName, TableName, ""));
                int maxYear = Utils.ToInt(DataFunctions.Max(FilterColumnName, TableName, ""));
                // When both lookups come back as 0, the picker shows only the current year.
                if (minYear == 0 && maxYear == 0)
                {
                    minYear = DateTime.Now.Year;
                    maxYear = DateTime.Now.Year;
                }
                for (int y = minYear; y <= maxYear; y++)
                {
                    // The option's text is its year, so the handler parses the year back from the
                    // text.
                    optionsPeriod.Add((sender, e) =>
                    {
                        Option option = sender as Option;
                        Year = Utils.ToInt(option.Text);
                        OpenGrid();
                        Save();
                    }, y.ToString());
                }
                AddOption(optionsPeriod, "Rok", "calendar.png", "Rok", "", "Kliknij, aby wybrać rok");
            }
            else
            {
                optionsPeriod = new Options();
                int minYear = Utils.ToInt(DataFunctions.Min("strftime('%Y', " + FilterColumnName + ")", TableName, ""));
                int maxYear = Utils.ToInt(DataFunctions.Max("strftime('%Y', " + FilterColumnName + ")", TableName, ""));
                if (minYear == 0 && maxYear == 0)
                {
                    minYear = DateTime.Now.Year;
                    maxYear = DateTime.Now.Year;
                }
                for (int y = minYear; y <= maxYear; y++)
                {
                    Options yearOptions = new Options();
                    if (accountingViewPeriod == AccountingViewPeriod.Monthly)
                    {
                        for (int m = 1; m <= 12; m++)
                        {
                            yearOptions.Add((sender, e) =>
                             {
                                 // Each month option's Tag is the first day of that month, which
                                 // gives the handler both its year and its month.
                                 DateTime date = Utils.ToDateTime((sender as Option).Tag);
                                 Year = date.Year;
                                 Month = date.Month;
                                 OpenGrid();
                                 Save();
                             }, Utils.ToMonthString(m)).Tag = new DateTime(y, m, 1);
                        }
                    }
                    else if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
                    {
                        for (int q = 1; q <= 4; q++)
                        {
                            yearOptions.Add((sender, e) =>
                            {
                                DateTime date = Utils.ToDateTime((sender as Option).Tag);
                                Year = date.Year;
                                Quarter = Utils.MonthToQuarter(date.Month);
                                OpenGrid();
                                Save();
                            }, Utils.ToQuarterString(q)).Tag = new DateTime(y, Utils.QuarterToMonth(q), 1);
                        }
                    }
                    optionsPeriod.Add(yearOptions, y.ToString());
                }
                if (accountingViewPeriod == AccountingViewPeriod.Monthly)
                {
                    AddOption(optionsPeriod, "Miesiąc", "calendar.png", "Miesiąc", "", "Kliknij, aby wybrać miesiąc");
                }
                else if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
                {
                    AddOption(optionsPeriod, "Kwartał", "calendar.png", "Kwartał", "", "Kliknij, aby wybrać kwartał");                    
                }
            }
            
            AddOption(NextClick, "Następny", "forward.png", "Następny", "", "Kliknij, aby przejść do następnego okresu");

            // Yearly mode never gets the lock toggle. OpenGrid relies on optionClose existing only
            // under the same condition.
            if (accountingViewPeriod != AccountingViewPeriod.Yearly && CanClose)
            {
                optionClose = AddOption(OpenClosePeriodClick, "Zamknij", "lock.png", "Zamknij miesiąc", "", "Kliknij, aby zamknąć miesiąc");
            }

            SetInformation("Rok", "", "calendar.png");

            if (accountingViewPeriod == AccountingViewPeriod.Monthly)
            {
                SetInformation("Miesiąc", "", "");
            }
            else if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
            {
                SetInformation("Kwartał", "", "");
            }

            foreach (GridColumn column in GridColumns)
            {
                if (column.GridColumnType == GridColumnType.Currency)
                {
                    string caption;
                    string currency = "";
                    // A currency caption ends with the currency code in square brackets. For "Net
                    // [EUR]", leftSquare is 3, so the caption becomes "Net" and the currency is
                    // Substring(5, 8 - 3 - 2), which is "EUR".
                    int leftSquare = column.Caption.IndexOf(" [");
                    if(leftSquare >= 0)
                    {
                        caption = column.Caption.Substring(0, leftSquare);
                        currency = column.Caption.Substring(leftSquare + 2, column.Caption.IndexOf("]") - leftSquare - 2);
                    }
                    else
                    {
                        caption = column.Caption;
                    }
                    AddSum(caption, column.ColumnName, currency);
                }
            }
        }

        /// <summary>
        /// Slot 10 holds the month or quarter filter and slot 11 the year filter. Yearly mode sets
        /// only slot 11.
        /// </summary>
        public override void OpenGrid()
        {
            SetInformation("Rok", Year.ToString(), "calendar.png");

            if (accountingViewPeriod == AccountingViewPeriod.Monthly)
            {
                SetInformation("Miesiąc", Utils.ToMonthString(month), "");
                // strftime with '%m' yields a two-digit month, so the month is padded to match: 3
                // becomes "03".
                SetWhere(10, DataFunctions.WhereEquals("strftime('%m', " + FilterColumnName + ")", Utils.IntToStringLeadingZeros(month, 2)));
                SetWhere(11, DataFunctions.WhereEquals("strftime('%Y', " + FilterColumnName + ")", Year.ToString()));
            }
            else if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
            {
                SetInformation("Kwartał", Utils.ToQuarterString(quarter), "");
                // The month is cast to an integer so it can match the plain numbers returned by
                // QuarterToMonths.
                SetWhere(10, DataFunctions.WhereIn("CAST(strftime('%m', " + FilterColumnName + ") as Integer)", Utils.QuarterToMonths(quarter)));
                SetWhere(11, DataFunctions.WhereEquals("strftime('%Y', " + FilterColumnName + ")", Year.ToString()));
            }
            else
            {
                SetWhere(11, DataFunctions.WhereEquals(FilterColumnName, Year));
            }

            if (CanClose && accountingViewPeriod != AccountingViewPeriod.Yearly)
            {
                if (accountingPeriod.IsOpen(Year, Period))
                {
                    optionClose.Text = "Zamknij miesiąc";
                    optionClose.ImageFileName = "unlock.png";

                    SetInformation("Status miesiąca", "Otwarty", "unlock.png");
                }
                else
                {
                    optionClose.Text = "Otwórz miesiąc";
                    optionClose.ImageFileName = "lock.png";

                    SetInformation("Status miesiąca", "Zamknięty", "lock.png");
                }
            }

            var yearText = Year.ToString();

            // A year option is checked when its text equals the current Year. Its sub-options are
            // checked when their Tag month also equals Month.
            foreach (Option y in optionsPeriod)
            {
                y.Check = (y.Text == yearText);
                if (y.IsOptions)
                {
                    foreach (Option m in y.Options)
                    {
                        var dt = Utils.ToDateTime(m.Tag);
                        m.Check = (y.Text == yearText && dt.Month == Month);
                    }
                }
            }

            base.OpenGrid();
        }

        /// <summary>
        /// Runs only when a sort column is set and locked. Quarterly mode renumbers "LP" over the
        /// whole year under the current Where. Every other mode renumbers within Year and month.
        /// </summary>
        protected virtual void AfterChanges()
        {
            if (SortColumn.Length > 0 && SortLocked)
            {
                Renumber renumber = new Renumber();
                if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
                {
                    renumber.Year(Year, "LP", TableName, FilterColumnName, SortColumn, Where);
                }
                else
                {
                    renumber.Month(Year, month, "LP", TableName, FilterColumnName, SortColumn, Where);
                }
            }
        }
        public override void AfterPaste(long id)
        {
            base.AfterPaste(id);
            AfterChanges();
        }
        public override void AfterDelete()
        {
            base.AfterDelete();
            AfterChanges();
        }

        /// <summary>
        /// Rows are deleted only while the displayed period is open.
        /// </summary>
        public override void Delete()
        {
            if (accountingPeriod.IsOpen(Year, Period))
            {
                base.Delete();
            }
        }

        /// <summary>
        /// Stores the selection under the table's name. The TableName setter reads it back, and
        /// AccountingEditor.GetDate reads "Year" and "Month".
        /// </summary>
        private void Save()
        {
            Settings.WriteInt(TableName, "Year", Year);

            if (accountingViewPeriod != AccountingViewPeriod.Yearly)
            {
                Settings.WriteInt(TableName, "Month", month);
                Settings.WriteInt(TableName, "Quarter", quarter);
            }
        }

        /// <summary>
        /// The Month, Quarter and Year setters handle crossing a year boundary. The view is then
        /// reopened and the new selection saved.
        /// </summary>
        private void PrevClick(object sender, EventArgs e)
        {
            if (accountingViewPeriod == AccountingViewPeriod.Monthly)
            {
                Month--;
            }
            else if(accountingViewPeriod == AccountingViewPeriod.Quarterly)
            {
                Quarter--;
            }
            else if (accountingViewPeriod == AccountingViewPeriod.Yearly)
            {
                Year--;
            }
            Open();
            Save();
        }

        private void NextClick(object sender, EventArgs e)
        {
            if (accountingViewPeriod == AccountingViewPeriod.Monthly)
            {
                Month++; 
            }
            else if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
            {
                Quarter++;
            }
            else if (accountingViewPeriod == AccountingViewPeriod.Yearly)
            {
                Year++;
            }            
            Open();
            Save();
        }

        /// <summary>
        /// Toggles the lock on the displayed period and reopens the view, so the status text and
        /// button refresh.
        /// </summary>
        private void OpenClosePeriodClick(object sender, EventArgs e)
        {
            if (accountingPeriod.IsOpen(Year, Period))
            {
                accountingPeriod.Close(Year, Period);
            }
            else
            {
                accountingPeriod.Open(Year, Period);
            }
            Open();
        }

        new public string TableName
        {
            get
            {
                return base.TableName;
            }
            set
            {
                base.TableName = value;

                // Month and quarter are loaded only when AccountingViewPeriod is already
                // non-yearly. AccountingViewPeriod therefore has to be set before TableName.
                // Missing settings default to the current month, quarter and year.
                if (accountingViewPeriod != AccountingViewPeriod.Yearly)
                {
                    month = Settings.ReadInt(TableName, "Month", DateTime.Now.Month);
                    quarter = Settings.ReadInt(TableName, "Quarter", Utils.MonthToQuarter(DateTime.Now.Month));
                }

                Year = Settings.ReadInt(TableName, "Year", DateTime.Now.Year);                
            }
        }
        public AccountingViewPeriod AccountingViewPeriod
        {
            get
            {
                return accountingViewPeriod;
            }
            set
            {
                accountingViewPeriod = value;
            }
        }
        public int Month
        {
            get
            {
                return month;
            }
            set
            {
                // The setter wraps at the year boundary: 0 becomes 12 of the previous year and 13
                // becomes 1 of the next year. It also keeps quarter in step, so month 11 gives
                // quarter 4.
                month = value;
                if(month == 0)
                {
                    month = 12;
                    Year--;
                }
                else if(month == 13)
                {
                    month = 1;
                    Year++;
                }
                quarter = Utils.MonthToQuarter(month);
            }
        }
        public int Quarter
        {
            get
            {
                return quarter;
            }
            set
            {
                // The setter wraps 0 to quarter 4 of the previous year and 5 to quarter 1 of the
                // next year. It then moves month to the quarter's first month.
                quarter = value;
                if (quarter == 0)
                {
                    quarter = 4;
                    Year--;
                }
                else if (quarter == 5)
                {
                    quarter = 1;
                    Year++;
                }
                month = Utils.QuarterToMonth(quarter);
            }
        }
        /// <summary>
        /// This is the PERIOD number passed to AccountingPeriod: the month, the quarter, or the
        /// year in yearly mode.
        /// </summary>
        public int Period
        {
            get
            {
                if (accountingViewPeriod == AccountingViewPeriod.Monthly)
                {
                    return Month;
                }
                else if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
                {
                    return Quarter;
                }
                return Year;
            }
        }
        public int TypeOfPeriod { get => typeOfPeriod; set => typeOfPeriod = value; }

        public bool CanClose { get => canClose; set => canClose = value; }
    }
}
