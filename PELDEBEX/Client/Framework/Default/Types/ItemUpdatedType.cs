namespace PELDEBEX.Client.Framework.Default.Types
{
    /// <summary>What changed in the items of a Default.EventKeys.ItemUpdated event.</summary>
    public enum ItemUpdatedType
    {
        NewItem, PhoneLog, BinaryFile, BinaryFilePath, CannedCommentId, CommentId, CommentStatus,
        IsKnown, Known = IsKnown, IsRead, Read = IsRead, ReadUnread = IsRead, Knowledge
    }
}
