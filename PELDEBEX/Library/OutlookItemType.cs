namespace PELDEBEX.Library
{
    /// <summary>The default item type of an Outlook folder, numbered as Outlook numbers them.</summary>
    public enum OutlookItemType
    {
        Mail = 0,
        Appointment = 1,
        Contact = 2,
        Task = 3,
        Journal = 4,
        Note = 5
    }
}
