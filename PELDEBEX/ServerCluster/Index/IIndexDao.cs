/*
 * Contract for index DAOs: build index records for flagged rows, list deleted ids, and update one
 * entity.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using System;
    using System.Collections.Generic;

    using Common;

    public interface IIndexDao
    {
        IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate);

        IList<Guid> LoadAllDeleteIds();

        void UpdateIndexFields(Guid entityId);
    }
}
