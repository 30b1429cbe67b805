using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Common
{
    /// <summary>The index bookkeeping that every indexed table shares: its CVindexUpdate flag and the
    /// rows that must stay in the search index.</summary>
    public static class ItemIndexQueries
    {
        /// <summary>Rows flagged with indexUpdate; select names the table as T and may join its
        /// comment (C) and body (B) binary files.</summary>
        public static IList<T> ForIndex<T>(Access access, string select, DBIndexUpdateMethod indexUpdate)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@indexUpdate", indexUpdate.ToString());
            return EntityDao.LoadAll<T>(access, select + " WHERE T.CVindexUpdate=@indexUpdate", parameters);
        }

        /// <summary>The ids of a table's rows that are indexed or due a full index update and are
        /// still related to something (itemType given) or not removed (itemType null).</summary>
        public static IList<Guid> RequireIndexIds(Access access, string table, string itemType)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@indexUpdate1", DBIndexUpdateMethod.UpdatedInDB.ToString());
            parameters.Add("@indexUpdate2", DBIndexUpdateMethod.RequireFullIndexUpdate.ToString());
            string live = itemType == null ? "CVisRemoved=0"
                : "CVid IN (SELECT CVrightId FROM ItemRelation WHERE CVrightType=@itemType AND CVisRemoved=0)";
            parameters.Add("@itemType", itemType ?? string.Empty);
            return EntityDao.LoadAll<Guid>(access, string.Format(
                "SELECT CVid FROM [{0}] WHERE CVindexUpdate IN (@indexUpdate1, @indexUpdate2) AND {1}", table, live), parameters);
        }

        /// <summary>The ids of a table's rows flagged with indexUpdate.</summary>
        public static IList<Guid> Ids(Access access, string table, DBIndexUpdateMethod indexUpdate)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@indexUpdate", indexUpdate.ToString());
            return EntityDao.LoadAll<Guid>(access, string.Format("SELECT CVid FROM [{0}] WHERE CVindexUpdate=@indexUpdate", table), parameters);
        }

        /// <summary>The removed rows whose index entry is not yet taken away.</summary>
        public static IList<Guid> RemovedIds(Access access, string table)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@indexUpdate", DBIndexUpdateMethod.UpdatedInDB.ToString());
            return EntityDao.LoadAll<Guid>(access, string.Format(
                "SELECT CVid FROM [{0}] WHERE CVisRemoved=1 AND CVindexUpdate<>@indexUpdate", table), parameters);
        }

        /// <summary>Marks one row as indexed.</summary>
        public static void Indexed(Access access, string table, Guid id)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@indexUpdate", DBIndexUpdateMethod.UpdatedInDB.ToString());
            parameters.Add("@id", id);
            access.ExecuteCommand(string.Format("UPDATE [{0}] SET CVindexUpdate=@indexUpdate WHERE CVid=@id", table), parameters, 30);
        }

        /// <summary>The columns of a row's comment file (C) and body file (B) that the index reads.</summary>
        public const string FileColumns = "C.CVobjectPath CVcommentPath, C.CVdepotId CVcommentDepotId, B.CVobjectPath CVbinaryFilePath, B.CVdepotId CVbinaryFileDepotId";

        /// <summary>FROM clause of table T with its comment and body binary files.</summary>
        public static string From(string table, string bodyColumn)
        {
            return string.Format("FROM [{0}] T LEFT JOIN BinaryFile C ON C.CVid=T.CVcommentId LEFT JOIN BinaryFile B ON {1}", table,
                bodyColumn == null ? "1=0" : "B.CVid=T." + bodyColumn);
        }
    }

    /// <summary>A row read for the search index: its id and where its comment and body files are.</summary>
    [Serializable]
    public abstract class ItemIndexRow
    {
        [Field("CVid")] public Guid Id { get; set; }
        [Field("CVcommentPath")] public string CommentPath { get; set; }
        [Field("CVcommentDepotId")] public Guid CommentDepotId { get; set; }
        [Field("CVbinaryFilePath")] public string BinaryFilePath { get; set; }
        [Field("CVbinaryFileDepotId")] public Guid BinaryFileDepotId { get; set; }
    }
}
