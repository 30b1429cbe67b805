using System;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.BinaryFile
{
    /// <summary>A stored file (message body, comment, attachment, ...): kept at ObjectPath below the folder of its depot.</summary>
    [Serializable]
    [Item("BinaryFile")]
    public class BinaryFileItem : ObjectBase<BinaryFileItem>
    {
        [Field("CVobjectPath")] public string ObjectPath { get; set; }
        [Field("CVdepotId")] public Guid DepotId { get; set; }
        /// <summary>What the file belongs to (Note, Calendar, Comment, ...).</summary>
        [Field("CVtype")] public string Type { get; set; }
    }
}
