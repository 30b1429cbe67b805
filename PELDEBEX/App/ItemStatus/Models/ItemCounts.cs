namespace App.ItemStatus.Models
{
    /// <summary>How many requests a queue holds in all, and how many of them were handed out since the last change.</summary>
    public class ItemCounts
    {
        public ItemCounts(int total, int dispatched)
        {
            Total = total;
            Dispatched = dispatched;
        }

        public int Total { get; private set; }

        public int Dispatched { get; private set; }
    }
}
