/*
 * Holds the settings and data for a chart report whose drawing is left to subclasses through the
 * abstract draw methods and PrepareChart. Callers set Query, the date range, Sort and Direction,
 * then call Open, which fills the query template, runs it and sets FirstDraw. DataTable then holds
 * the result. The scroll properties only store values for the caller and are not read here.
 */
using System;
using System.Data;

namespace Galnevex.Library.Data
{
    public abstract class Report : Base
    {
        private DataTable dataTable;
        private string query;
        private string descriptionColumnTitle; // Nazwa kolumny z opisem pozycji.
        private string valueColumnTitle; // Nazwa kolumny z wartością.
        /// <summary>
        /// Set to true by every successful Open; nothing in this class clears it.
        /// </summary>
        private bool firstDraw;
        private int sort; // 0 - po opisie pozycji, 1 - po wartości.
        private int direction; // 0 - rosnąco, 1 - malejąco.
        /// <summary>
        /// The four scroll fields are kept as given, with no check tying ScrollValue to ScrollMin
        /// and ScrollMax.
        /// </summary>
        private int scrollMin;
        private int scrollMax;
        private int scrollValue;
        private bool scrollVisible;
        private DateTime dateBegin;
        private DateTime dateEnd;

        protected abstract void DrawBar(double left, double height, double sign);

        protected abstract void DrawHorizontalLabel(double left, double height, string argument, double value);

        protected abstract void DrawVerticalLabel();

        protected abstract void DrawGrid();

        public abstract void PrepareChart(object image, int width, int height);

        public void Open()
        {
            // Query is copied so each Open starts from the unreplaced placeholders and can be
            // rerun with a new date range.
            string sql = query;
            // Every occurrence of each placeholder becomes a quoted yyyy-MM-dd date with
            // zero-padded month and day, and the time of day is dropped.
            sql = sql.Replace("%BEGIN_DATE%", "'" + dateBegin.ToString("yyyy-MM-dd") + "'");
            sql = sql.Replace("%END_DATE%", "'" + dateEnd.ToString("yyyy-MM-dd") + "'");
            // ORDER BY uses column positions, so the query must select the description first and
            // the value second; any Sort other than 0 sorts by the value.
            if (sort == 0)
            {
                sql += " ORDER BY 1";
            }
            else
            {
                sql += " ORDER BY 2";
            }
            // Any Direction other than 0 gives descending order.
            if (direction == 0)
            {
                sql += " ASC";
            }
            else
            {
                sql += " DESC";
            }
            // The appended ORDER BY means Query must not already end with its own ORDER BY or a
            // trailing semicolon.
            dataTable = DataBase.Select(sql);
            // Reached only after the select succeeds; if DataBase.Select throws, dataTable and
            // FirstDraw keep their previous values.
            FirstDraw = true;
        }

        /// <summary>
        /// Null until the first Open.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return dataTable;
            }
        }

        public string Query
        {
            get
            {
                return query;
            }
            set
            {
                query = value;
            }
        }

        public string DescriptionColumnTitle
        {
            get
            {
                return descriptionColumnTitle;
            }
            set
            {
                descriptionColumnTitle = value;
            }
        }

        public string ValueColumnTitle
        {
            get
            {
                return valueColumnTitle;
            }
            set
            {
                valueColumnTitle = value;
            }
        }

        public DateTime DateBegin
        {
            get
            {
                return dateBegin;
            }
            set
            {
                dateBegin = value;
            }
        }

        public DateTime DateEnd
        {
            get
            {
                return dateEnd;
            }
            set
            {
                dateEnd = value;
            }
        }

        public int ScrollMin
        {
            get
            {
                return scrollMin;
            }
            set
            {
                scrollMin = value;
            }
        }

        public int ScrollMax
        {
            get
            {
                return scrollMax;
            }
            set
            {
                scrollMax = value;
            }
        }

        public int ScrollValue
        {
            get
            {
                return scrollValue;
            }
            set
            {
                scrollValue = value;
            }
        }

        public bool ScrollVisible
        {
            get
            {
                return scrollVisible;
            }
            set
            {
                scrollVisible = value;
            }
        }

        public int Sort
        {
            get
            {
                return sort;
            }
            set
            {
                sort = value;
            }
        }

        public int Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }

        public bool FirstDraw
        {
            get
            {
                return firstDraw;
            }
            set
            {
                firstDraw = value;
            }
        }

        /// <summary>
        /// Returns Title, inherited from Base, as the display text.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }
}
