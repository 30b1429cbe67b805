namespace PELDEBEX.Client.Framework.Main.NewItemPanel
{
    /// <summary>The pages of the side panel; Preview and Previews name the same page.</summary>
    public enum TabPage
    {
        Preview = 0,
        Previews = Preview
    }

    /// <summary>A page of the side panel was created or shown.</summary>
    public class ShowTabPageEventArgs : System.EventArgs
    {
        public ShowTabPageEventArgs(TabPage type)
        {
            Type = type;
        }

        public TabPage Type { get; private set; }
    }
}
