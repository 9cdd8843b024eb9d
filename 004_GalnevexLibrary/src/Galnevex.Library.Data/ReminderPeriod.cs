/*
 * Lists the remind-again choices as DataFieldListItem entries keyed by the integer constants
 * below, and turns a chosen constant into the next reminder date counted from today. The
 * constructor fixes the order of the entries, so the first one, Nigdy, turns the reminder off.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Okresy ponownego przypomnienia (pierwsza pozycja wyłącza przypomnienie)
    /// </summary>
    public class ReminderPeriod : Collection<DataFieldListItem>
    {
        /// <summary>
        /// These values are both the keys of the list items and the cases that GetNextDate switches
        /// on, so the two must be changed together.
        /// </summary>
        public const int Nigdy = 1;
        public const int Jutro = 2;
        public const int ZaTydzien = 3;
        public const int ZaMiesiac = 4;
        public const int ZaRok = 5;

        public ReminderPeriod()
            : base()
        {
            Add(new DataFieldListItem(Nigdy, "Nie przypominaj ponownie"));
            Add(new DataFieldListItem(Jutro, "Przypomnij jutro"));
            Add(new DataFieldListItem(ZaTydzien, "Przypomnij za tydzień"));
            Add(new DataFieldListItem(ZaMiesiac, "Przypomnij za miesiąc"));
            Add(new DataFieldListItem(ZaRok, "Przypomnij za rok"));
        }

        /// <summary>
        /// Funkcja wyznaczająca datę ponownego przypomnienia
        /// </summary>
        /// <param name="period">Okres przypomnienia</param>
        /// <returns>Data przypomnienia</returns>
        public static DateTime GetNextDate(int period)
        {
            switch (period)
            {
                case Jutro:
                    return DateTime.Today.AddDays(1);
                case ZaTydzien:
                    return DateTime.Today.AddDays(7);
                case ZaMiesiac:
                    // AddMonths clamps to the last valid day, so 31 January plus one month gives
                    // the last day of February.
                    return DateTime.Today.AddMonths(1);
                case ZaRok:
                    return DateTime.Today.AddYears(1);
                // Nigdy and any value not listed above end up here and return today rather than a
                // later date.
                default:
                    return DateTime.Today;
            }
        }
    }
}
