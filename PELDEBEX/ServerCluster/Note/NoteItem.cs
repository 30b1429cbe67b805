/*
 * Maps a Note row: its subject, creation and change dates, owner, and the ids of the binary file
 * that holds its body and of its comment.
 */
using System;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Note
{
    /// <summary>A note; its body is an MHT file (binary file).</summary>
    [Serializable]
    [Item("Note")]
    public class Note : ObjectBase<Note>
    {
        [Field("CVsubject")] public string Subject { get; set; }
        [Field("CVcreatedOn")] public DateTime CreatedOn { get; set; }
        [Field("CVmodifiedOn")] public DateTime ModifiedOn { get; set; }
        [Field("CVownerId")] public Guid OwnerId { get; set; }
        [Field("CVbinaryFileId")] public Guid BinaryFileId { get; set; }
        [Field("CVcommentId")] public Guid CommentId { get; set; }
    }
}
