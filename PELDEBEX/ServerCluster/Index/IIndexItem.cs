/*
 * String id plus binary file, comments and depot Guids of an indexable item.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using System;

    public interface IIndexItem
    {
        string Id { get; }

        Guid BinaryFileId { get; }

        Guid CommentsId { get; }

        Guid DepotId { get; }
    }
}
