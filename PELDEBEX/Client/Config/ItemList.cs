/*
 * Holds the client's list settings and a few tunable limits. DateValue is a date range whose end
 * is exclusive; it adds a day when created from a last day and subtracts one whenever it is shown.
 * ItemList.ListSettings reads and writes its views and date range as text settings under a prefix,
 * with the dates in an invariant "yyyy-MM-dd" format so they round-trip. ItemList.SaveConfig
 * gathers the fax settings into one dictionary and saves them together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PELDEBEX.Client.Config
{
    /// <summary>Which items a list shows.</summary>
    public enum ItemListView
    {
        Incoming,
        Outgoing,
        All,
        /// <summary>
        /// An alias with the same value as All; TryParse accepts either name.
        /// </summary>
        DIRECT_AND_INDIRECT = All
    }

    /// <summary>A date range picked in the date browser; To is exclusive.</summary>
    [Serializable]
    public class DateValue
    {
        public DateValue(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        /// <summary>The last days up to the end of today.</summary>
        public static DateValue LastDays(int days)
        {
            // Today counts as one of the days. For example, LastDays(30) on the 30th gives From =
            // the 1st and To = the 31st, where To is excluded.
            return new DateValue(DateTime.Today.AddDays(1 - days), DateTime.Today.AddDays(1));
        }

        public DateTime From { get; private set; }
        public DateTime To { get; private set; }

        public override string ToString()
        {
            // Because To is exclusive, one day is taken off for display. For example, a range from
            // the 1st to the 31st is shown ending on the 30th.
            return From.ToShortDateString() + " - " + To.AddDays(-1).ToShortDateString();
        }
    }

    /// <summary>The settings of the item lists (settings ItemList.Fax.CompanyView, .ContactView, .DateFrom, .DateTo).</summary>
    public class ItemList
    {
        /// <summary>
        /// The single instance returned by instanceOf.
        /// </summary>
        private static readonly ItemList s_instance = new ItemList();

        /// <summary>The fax lists' settings.</summary>
        public static readonly ListSettings Fax = new ListSettings();

        public static ItemList instanceOf() { return s_instance; }

        public void SaveConfig()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // The prefix must match the one given to Read so the saved keys are found again.
            Fax.Write("ItemList.Fax.", values);
            Settings.Save(values);
        }

        public class ListSettings
        {
            /// <summary>
            /// Fixed, invariant format so the values written by Write parse back in Read on any
            /// culture.
            /// </summary>
            private const string DateFormat = "yyyy-MM-dd";

            public ItemListView CompanyView { get; set; } = ItemListView.All;
            public ItemListView ContactView { get; set; } = ItemListView.Incoming;
            /// <summary>
            /// Defaults to the last 30 days when no saved range is read.
            /// </summary>
            public DateValue DateValue { get; set; } = DateValue.LastDays(30);

            internal void Read(string prefix)
            {
                ItemListView view;
                // A missing or unparsable value leaves the current view unchanged.
                if (Enum.TryParse(Settings.Get(prefix + "CompanyView"), out view)) CompanyView = view;
                if (Enum.TryParse(Settings.Get(prefix + "ContactView"), out view)) ContactView = view;
                DateTime from, to;
                // The range changes only when both dates parse; if either fails, the old range is
                // kept.
                if (DateTime.TryParseExact(Settings.Get(prefix + "DateFrom"), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
                    && DateTime.TryParseExact(Settings.Get(prefix + "DateTo"), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out to))
                    DateValue = new DateValue(from, to);
            }

            internal void Write(string prefix, IDictionary<string, string> values)
            {
                values[prefix + "CompanyView"] = CompanyView.ToString();
                values[prefix + "ContactView"] = ContactView.ToString();
                values[prefix + "DateFrom"] = DateValue.From.ToString(DateFormat, CultureInfo.InvariantCulture);
                values[prefix + "DateTo"] = DateValue.To.ToString(DateFormat, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>How long the item logs keep known items.</summary>
    public static class ActivityLog
    {
        public static int DaysToKeep = 30;
    }
}

namespace PELDEBEX.Client.Config.ClientPrompt
{
    /// <summary>From how many selected items on a delete asks first.</summary>
    public static class Prompt
    {
        public static int ListItemsConfirmDelete = 1;
        public static int LogItemsConfirmDelete = 1;
    }
}
