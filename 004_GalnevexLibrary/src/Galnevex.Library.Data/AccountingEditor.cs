/*
 * Loads, validates and saves one accounting entry whose date column decides which month, quarter
 * or year it belongs to. Create checks that period against an AccountingPeriod built for
 * TypeOfPeriod: a closed period aborts an insert but only marks an edit, and AbsoluteValidation
 * then refuses to save. SaveData renumbers the "LP" column of the whole period and stores the
 * entry's date as "Last" for GetDate. FilterColumnName, SortColumnName, AccountingViewPeriod and
 * TypeOfPeriod must be set before Create runs, since all of these steps read them.
 */
using System;

namespace Galnevex.Library.Data
{
    public class AccountingEditor : Editor
    {
        private bool isClosed;
        private string additionalCondition = "";
        private AccountingViewPeriod accountingViewPeriod;
        private AccountingPeriod accountingPeriod;
        private string sortColumnName;
        private string filterColumnName;
        private int typeOfPeriod;

        /// <summary>
        /// Picks a default date for a new entry according to the table's "PromptDateMethod"
        /// setting. LikePeriod gives the first day of the stored "Year" and "Month" settings, the
        /// keys the browsing view writes. Last gives the date SaveData stored for the previous
        /// entry. Any other value gives the current time.
        /// </summary>
        protected DateTime GetDate()
        {
            DateTime result;
            switch(Settings.ReadInt(TableName, "PromptDateMethod", PromptDateMethods.Now))
            {
                case PromptDateMethods.LikePeriod:
                    result = new DateTime(Settings.ReadInt(TableName, "Year", DateTime.Now.Year), Settings.ReadInt(TableName, "Month", DateTime.Now.Month), 1);
                    break;
                case PromptDateMethods.Last:
                    result = Settings.ReadDate(TableName, "Last", DateTime.Now);
                    break;
                default:
                    result = DateTime.Now;
                    break;
            }
            return result;
        }
        /// <summary>
        /// The period is rebuilt from TypeOfPeriod on every Create, so its closed state comes from
        /// the _PERIOD rows as read at that moment.
        /// </summary>
        protected override void Create()
        {
            base.Create();

            accountingPeriod = new AccountingPeriod(typeOfPeriod);
            isClosed = false;

            // In monthly mode the period number is the month itself, for example 7 for a July
            // entry. In quarterly mode it is the quarter, so the same July entry is checked as
            // quarter 3.
            if (accountingViewPeriod == AccountingViewPeriod.Monthly)
            {
                if (accountingPeriod.IsClose(this[FilterColumnName].AsDateTime.Year, this[FilterColumnName].AsDateTime.Month))
                {
                    isClosed = true;
                    if (EditorMode == EditorMode.Insert)
                    {
                        Abort("Nie można dodać wpisu w zamkniętym miesiącu. Jeśli chcesz dodać wpis otwórz miesiąc.");
                        return;
                    }
                }
            }
            if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
            {
                if (accountingPeriod.IsClose(this[FilterColumnName].AsDateTime.Year, Utils.MonthToQuarter(this[FilterColumnName].AsDateTime.Month)))
                {
                    isClosed = true;
                    if (EditorMode == EditorMode.Insert)
                    {
                        Abort("Nie można dodać wpisu w zamkniętym kwartale. Jeśli chcesz dodać wpis otwórz kwartał.");
                    }
                }
            }
        }

        /// <summary>
        /// Two separate checks apply here. isClosed rejects an entry that already lay in a closed
        /// period when the editor opened. The second check covers a date that was changed into a
        /// closed period while editing. Yearly mode has no check and always passes.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            if(isClosed)
            {
                if (accountingViewPeriod == AccountingViewPeriod.Monthly)
                {
                    message = "Wpis znajduje się w zamkniętym miesiącu. Aby dokonać zapisu otwórz miesiąc.";
                }
                else if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
                {
                    message = "Wpis znajduje się w zamkniętym kwartale. Aby dokonać zapisu otwórz kwartał.";
                }
                return false;
            }

            if (accountingViewPeriod == AccountingViewPeriod.Monthly)
            {
                if (accountingPeriod.IsClose(this[FilterColumnName].AsDateTime.Year, this[FilterColumnName].AsDateTime.Month))
                {
                    message = "Próbujesz dokonać zapis do zamkniętego miesąca. Jeśli chcesz dodać wpis otwórz miesiąc.";
                    return false;
                }
            }
            if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
            {
                if (accountingPeriod.IsClose(this[FilterColumnName].AsDateTime.Year, Utils.MonthToQuarter(this[FilterColumnName].AsDateTime.Month)))
                {
                    message = "Próbujesz dokonać zapisu do zamkniętego kwartału. Jeśli chcesz dodać wpis otwórz kwartał.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// After the base save, the "LP" column is rewritten from 1 for every row in the same
        /// period, ordered by SortColumnName and restricted by AdditionalCondition. This keeps the
        /// sequence gap-free after inserts and date changes.
        /// </summary>
        protected override void SaveData()
        {
            base.SaveData();
            Renumber renumber = new Renumber();

            if (accountingViewPeriod == AccountingViewPeriod.Monthly)
            {
                renumber.Month(this[filterColumnName].AsDateTime.Year, this[filterColumnName].AsDateTime.Month, "LP", TableName, filterColumnName, SortColumnName, AdditionalCondition);
            }
            else if (accountingViewPeriod == AccountingViewPeriod.Quarterly)
            {
                // Quarterly renumbering selects the whole year, then narrows it to the quarter's
                // months. An entry in month 5 maps to quarter 2, whose months come from
                // Utils.QuarterToMonths.
                renumber.Year(this[filterColumnName].AsDateTime.Year, "LP", TableName, filterColumnName, SortColumnName, DataFunctions.And(DataFunctions.WhereIn("CAST(strftime('%m', " + filterColumnName + ") as Integer)", Utils.QuarterToMonths(Utils.MonthToQuarter(this[filterColumnName].AsDateTime.Month))), AdditionalCondition));
            }
            else if (accountingViewPeriod == AccountingViewPeriod.Yearly)
            {
                renumber.Year(this[filterColumnName].AsDateTime.Year, "LP", TableName, filterColumnName, SortColumnName, AdditionalCondition);
            }

            // GetDate reads this value back when PromptDateMethod is Last.
            Settings.WriteDate(TableName, "Last", this[filterColumnName].AsDateTime);
        }

        public string SortColumnName
        {
            get => sortColumnName;
            set
            {
                sortColumnName = value;
            }
        }
        public string FilterColumnName
        {
            get => filterColumnName;
            set
            {
                filterColumnName = value;
            }
        }
        public string AdditionalCondition
        {
            get => additionalCondition; set => additionalCondition = value;
        }
        public AccountingViewPeriod AccountingViewPeriod { get => accountingViewPeriod; set => accountingViewPeriod = value; }
        public int TypeOfPeriod { get => typeOfPeriod; set => typeOfPeriod = value; }
    }
}
