/*
 * Resolves the index DAO for a ResultType, such as Company or Note.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using System;

    using Search;

    public interface IIndexDaoFactory
    {
        IIndexDao GetIndexDao(ResultType resultType);
    }
}
