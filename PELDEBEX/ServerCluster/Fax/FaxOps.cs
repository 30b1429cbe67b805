using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Fax
{
    /// <summary>The fax operations that the client and the search index run, over the queries of Queries.Fax
    /// (parameter names of the hidden queries as PhoneOps binds them).</summary>
    public class FaxOps : EntityDao<Fax>
    {
        /// <summary>The completed faxes of an entity in [startTime, endTime) in one direction.</summary>
        public static IList<Fax> ReadAll(Access access, EntityBase entity, ItemDirection direction, DateTime startTime, DateTime endTime)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@entityType", entity.EntityType.ToString());
            parameters.Add("@entityId", entity.Id);
            parameters.Add("@startTime", startTime);
            parameters.Add("@endTime", endTime);
            parameters.Add("@itemDirection", direction.ToString());
            return LoadAll(access, Queries.Fax.FaxesFromEntityQuery, parameters);
        }

        /// <summary>The faxes related both to an entity and to its parent entity.</summary>
        public static IList<Fax> ReadAll(Access access, EntityBase entity, EntityBase parentEntity, ItemDirection direction, DateTime startTime, DateTime endTime)
        {
            if (parentEntity == null || parentEntity.Equals(entity))
                return ReadAll(access, entity, direction, startTime, endTime);
            Parameters parameters = new Parameters();
            parameters.Add("@parentType", parentEntity.EntityType.ToString());
            parameters.Add("@parentId", parentEntity.Id);
            parameters.Add("@direction1", direction.ToString());
            parameters.Add("@entityType", entity.EntityType.ToString());
            parameters.Add("@entityId", entity.Id);
            parameters.Add("@direction2", direction.ToString());
            parameters.Add("@startTime", startTime);
            parameters.Add("@endTime", endTime);
            return LoadAll(access, Queries.Fax.FaxesFromParentEntityQuery, parameters);
        }

        /// <summary>A user's new faxes dated after timestamp.</summary>
        public static IList<FaxItemUser> ReadAll(Access access, Guid userId, DateTime timestamp)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@userId", userId);
            parameters.Add("@timestamp", timestamp);
            return LoadAll<FaxItemUser>(access, Queries.Fax.LoadAllFaxByUserQuery, parameters);
        }

        /// <summary>Marks one fax as indexed.</summary>
        public static void UpdateIndexField(Access access, Guid id)
        {
            SetIndexUpdate(access, id, DBIndexUpdateMethod.UpdatedInDB);
        }

        private static void SetIndexUpdate(Access access, Guid id, DBIndexUpdateMethod indexUpdate)
        {
            Parameters parameters = new Parameters();
            parameters.Add(StringCodec.DecodeBase64("QABpAGQA"), id);
            parameters.Add(StringCodec.DecodeBase64("QABpAG4AZABlAHgAVQBwAGQAYQB0AGUA"), indexUpdate.ToString());
            access.ExecuteCommand(Queries.Fax.UpdateIndexFieldQuery, parameters, 30);
        }

        /// <summary>The faxes flagged with the given index update.</summary>
        public static IList<FaxIndexItem> GetFaxesForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            Parameters parameters = new Parameters();
            parameters.Add(StringCodec.DecodeBase64("QABpAG4AZABlAHgAVQBwAGQAYQB0AGUA"), indexUpdate.ToString());
            return LoadAll<FaxIndexItem>(access, Queries.Fax.FaxIndexLoadByIndexUpdateQuery, parameters);
        }

        /// <summary>The ids of the faxes that are flagged new or for a full index update.</summary>
        public static IList<Guid> GetAllRequireIndexFaxIdsQuery(Access access)
        {
            Parameters parameters = new Parameters();
            parameters.Add(StringCodec.DecodeBase64("QABpAG4AZABlAHgAVQBwAGQAYQB0AGUAMQA="), DBIndexUpdateMethod.UpdatedInDB.ToString());
            parameters.Add("@indexUpdate2", DBIndexUpdateMethod.RequireFullIndexUpdate.ToString());
            return LoadAll<Guid>(access, Queries.Fax.GetAllRequireIndexFaxIdsQuery, parameters);
        }

        /// <summary>The new-item row of a fax (the first user's).</summary>
        public static ItemNew ReadItemNew(Access access, Guid faxId)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@itemId", faxId);
            return EntityDao<ItemNew>.LoadAll(access, "SELECT * FROM ItemNew WHERE CVitemType='Fax' AND CVitemId=@itemId", parameters).FirstOrDefault();
        }

        /// <summary>The fax station's faxes of one direction in [startTime, endTime), not removed.</summary>
        public static IList<Fax> ReadAll(Access access, ItemDirection direction, DateTime startTime, DateTime endTime)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@direction", direction.ToString());
            parameters.Add("@startTime", startTime);
            parameters.Add("@endTime", endTime);
            return LoadAll(access, "SELECT * FROM Fax WHERE CVdirection=@direction AND CVfaxDate>=@startTime AND CVfaxDate<@endTime AND CVisRemoved=0", parameters);
        }
    }
}
