/*
 * Opens and closes accounting periods, stored as _PERIOD rows keyed by TYPE, YEAR and PERIOD with
 * an IS_CLOSE flag. The constructor loads every row of one TYPE once, and IsOpen searches that
 * in-memory table. Open and Close write through DataBase.Post.
 */
using System.Data;

namespace Galnevex.Library.Data
{
    public class AccountingPeriod
    {
        private int type;
        private DataTable periods;
        /// <summary>
        /// Holds the row found by the most recent IsOpen call. Open and Close depend on calling
        /// IsClose or IsOpen just before they reuse it.
        /// </summary>
        private DataRow row;

        public AccountingPeriod(int type)
        {
            this.type = type;

            periods = DataBase.Select("*", "_PERIOD", DataFunctions.WhereEquals("TYPE", type), "", "", 0);
        }

        public bool IsOpen(int year, int period)
        {
            DataRow[] rows = periods.Select(DataFunctions.And(
                DataFunctions.WhereEquals("YEAR", year),
                DataFunctions.WhereEquals("PERIOD", period)));

            if (rows.Length > 0)
            {
                row = rows[0];
            }
            else
            {
                row = null;
            }

            // A period with no stored row counts as open.
            return row == null || !Utils.ToBool(row["IS_CLOSE"]);
        }

        public bool IsClose(int year, int period)
        {
            return !IsOpen(year, period);
        }

        public void Open(int year, int period)
        {
            if (this.IsClose(year, period))
            {
                if (row == null)
                {
                    row = DataBase.Insert(periods);
                }
                else
                {
                    row.BeginEdit();
                }

                row["TYPE"] = type;
                row["YEAR"] = year;
                row["PERIOD"] = period;
                row["IS_CLOSE"] = false;
                DataBase.Post(row);
            }
        }

        /// <summary>
        /// When no row exists yet, a new one is inserted with IS_CLOSE set to true. Otherwise the
        /// cached row is edited in place.
        /// </summary>
        public void Close(int year, int period)
        {
            if (this.IsOpen(year, period))
            {
                if (row == null)
                {
                    row = DataBase.Insert(periods);
                }
                else
                {
                    row.BeginEdit();
                }

                row["TYPE"] = type;
                row["YEAR"] = year;
                row["PERIOD"] = period;
                row["IS_CLOSE"] = true;
                DataBase.Post(row);
            }
        }


    }
}
