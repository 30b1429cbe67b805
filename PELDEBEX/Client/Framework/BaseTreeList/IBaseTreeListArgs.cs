namespace PELDEBEX.Client.Framework.BaseTreeList
{
    /// <summary>A row of a ctrlBaseTreeList: its unique key and whether it is shown highlighted.</summary>
    public interface IBaseTreeListArgs
    {
        string UID { get; }

        bool IfHighlight { get; set; }
    }
}
