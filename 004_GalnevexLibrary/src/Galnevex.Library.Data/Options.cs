/*
 * A list of Option items whose two extra Add overloads build an option from a click handler or
 * from a sub-list, append it, and return it so the caller can keep setting it up.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library.Data
{
    /// <summary>
    /// Lista opcji.
    /// </summary>
    public class Options : Collection<Option>
    {
        public Option Add(EventHandler onClick, string text)
        {
            Option option = new Option(onClick, text);
            Add(option);
            return option;
        }

        public Option Add(Options options, string text)
        {
            Option option = new Option(options, text);
            Add(option);
            return option;
        }
    }
}
