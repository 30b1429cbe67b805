using PELDEBEX.Client.Config;

namespace PELDEBEX.Client.Framework.DateBrowser.EventArgs
{
    /// <summary>The date range picked in the date browser (DateBrowser.EventKeys.DateChanged).</summary>
    public class DateChangedEventArgs : System.EventArgs
    {
        public DateChangedEventArgs(DateValue value)
        {
            Value = value;
        }

        public DateValue Value { get; private set; }
    }
}
