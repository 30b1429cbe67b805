using System;

namespace PELDEBEX.Client.Config
{
    /// <summary>Which items a list shows.</summary>
    public enum ItemListView
    {
        Incoming,
        Outgoing,
        All,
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
            return new DateValue(DateTime.Today.AddDays(1 - days), DateTime.Today.AddDays(1));
        }

        public DateTime From { get; private set; }
        public DateTime To { get; private set; }

        public override string ToString()
        {
            return From.ToShortDateString() + " - " + To.AddDays(-1).ToShortDateString();
        }
    }

    /// <summary>The settings of the item lists, kept for the session.</summary>
    public class ItemList
    {
        private static readonly ItemList s_instance = new ItemList();

        /// <summary>The fax lists' settings.</summary>
        public static readonly ListSettings Fax = new ListSettings();

        public static ItemList instanceOf() { return s_instance; }

        public void SaveConfig() { }

        public class ListSettings
        {
            public ItemListView CompanyView { get; set; } = ItemListView.All;
            public ItemListView ContactView { get; set; } = ItemListView.Incoming;
            public DateValue DateValue { get; set; } = DateValue.LastDays(30);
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
