/*
 * Describes the columns of a sales opportunity that feed the search index, and the three static
 * steps for indexing them: read the rows for one update method, list the ids still needing
 * indexing, and mark one id as done. Each step hands the Opportunity query or table name to
 * ItemIndexQueries, so the only table-specific knowledge here is the SQL text and the table name.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Opportunity
{
    /// <summary>
    /// OpportunityIndex keeps Classification as a free string, so nothing here ties its values to
    /// these three names.
    /// </summary>
    public enum OpportunityClassification { Open, Won, Lost }

    /// <summary>The columns of a sales opportunity that the search index reads.</summary>
    [Serializable]
    [Item("OpportunityIndex")]
    public class OpportunityIndex
    {
        [Field("CVid")] public Guid Id { get; set; }
        [Field("CVname")] public string Name { get; set; }
        [Field("CVstageId")] public Guid StageId { get; set; }
        [Field("CVexpiryDate")] public DateTime ExpiryDate { get; set; }
        [Field("CVprobability")] public int Probability { get; set; }
        [Field("CVsaleAmount")] public double SaleAmount { get; set; }
        [Field("CVcurrencyId")] public Guid CurrencyId { get; set; }
        [Field("CVcampaignId")] public Guid CampaignId { get; set; }
        [Field("CVcomment")] public string Comment { get; set; }
        [Field("CVclassification")] public string Classification { get; set; }
        [Field("CVtypeId")] public Guid TypeId { get; set; }
        [Field("CVinvoice")] public string Invoice { get; set; }
        [Field("CVownerId")] public Guid OwnerId { get; set; }
    }

    public static class OpportunityOps
    {
        public static IList<OpportunityIndex> GetOpportunitiesForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // The whole row is selected with the table aliased as T, and the requested update
            // method is passed on to ForIndex unchanged.
            return ItemIndexQueries.ForIndex<OpportunityIndex>(access, "SELECT * FROM Opportunity T", indexUpdate);
        }

        /// <summary>
        /// ItemType.Opportunity.ToString() yields the member name "Opportunity", which is passed as
        /// the item type text.
        /// </summary>
        public static IList<Guid> GetAllRequireIndexOpportunityIdsQuery(Access access) { return ItemIndexQueries.RequireIndexIds(access, "Opportunity", ItemType.Opportunity.ToString()); }

        /// <summary>
        /// Called once per id; nothing here marks several ids in one call.
        /// </summary>
        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Opportunity", id); }
    }
}

namespace PELDEBEX.ServerCluster.Opportunity
{
    /// <summary>An opportunity, as the entity panels name its new-item arguments.</summary>
    [System.Serializable]
    public class Opportunity
    {
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    }
}
