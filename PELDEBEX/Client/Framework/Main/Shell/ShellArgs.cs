namespace PELDEBEX.Client.Framework.Main.Shell.Types
{
    /// <summary>The panes of the main window's navigation bar.</summary>
    public enum NavBarItemType
    {
        Contacts,
        Accounts,
        Opportunities,
        Campaigns
    }
}

namespace PELDEBEX.Client.Framework.Main.Shell.EventArgs
{
    /// <summary>Show this pane of the navigation bar.</summary>
    public class ShowNavBarItemArgs : System.EventArgs
    {
        public ShowNavBarItemArgs(Types.NavBarItemType type) { Type = type; }

        public Types.NavBarItemType Type { get; private set; }
    }
}
