/*
 * Builds search-index records for opportunities that the database lists as needing index work.
 * LoadAll reads prepared OpportunityIndex rows and checks each one's permission first. Only
 * opportunities with a permission have their relations and Content text computed and their fields
 * added. Those without one go to UpdateIndexFields. A failure on one row is logged and skipped,
 * and Sleep runs after every row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Opportunity;
using PELDEBEX.ServerCluster.Search;
using log4net;

namespace PELDEBEX.ServerCluster.Index
{
    /// <summary>
    /// Opportunity implementation of IndexDao; its rows come pre-read from OpportunityOps, so no
    /// depot or file access is involved.
    /// </summary>
    public class OpportunityIndexDao : IndexDao
    {
        /// <summary>
        /// Gives the permission string per opportunity; an empty result keeps it out of the index.
        /// </summary>
        private readonly IPermissionDao m_permissionDao;

        public OpportunityIndexDao(IPermissionDao permissionDao)
        {
            m_permissionDao = permissionDao;
        }

        #region IndexDao members

        protected override ResultType Type { get { return ResultType.Opportunity; } }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                var list = new List<IndexInfo>();
                // The rows are fetched for the given update method with the access opened above.
                IList<OpportunityIndex> opportunityIndexs = OpportunityOps.GetOpportunitiesForIndex(source, indexUpdate);
                foreach (OpportunityIndex opportunityIndex in opportunityIndexs)
                {
                    try
                    {
                        var indexInfo = new IndexInfo();
                        // Checked before anything else is computed, so opportunities left out cost
                        // no relation or content work.
                        string permission = m_permissionDao.GetPermission(ItemType.Opportunity, opportunityIndex.Id);
                        if (!string.IsNullOrEmpty(permission))
                        {
                            // Relations text comes from IndexUtils for the Opportunity item type.
                            string relations = IndexUtils.GetRelations(ItemType.Opportunity, opportunityIndex.Id);
                            string content = GetContent(opportunityIndex);
                            indexInfo.Fields.Add(new IndexField("Id", opportunityIndex.Id, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Name", opportunityIndex.Name, IndexFieldType.String, IndexType.Analyzed, true));
                            // A lower-cased, not analyzed copy of the name serves as a
                            // case-insensitive sort key; a null name stays null.
                            indexInfo.Fields.Add(new IndexField("NameSort",
                                                    opportunityIndex.Name == null
                                                        ? null
                                                        : opportunityIndex.Name.ToLower(),
                                                    IndexFieldType.String, IndexType.NotAnalyzed, false));
                            // Stage, Currency, Campaign and Type store ids and are not analyzed,
                            // so they match only as exact values.
                            indexInfo.Fields.Add(new IndexField("Stage", opportunityIndex.StageId, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("ExpiryDate", opportunityIndex.ExpiryDate, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Probability", opportunityIndex.Probability, IndexFieldType.Int, IndexType.NotAnalyzed, true));
                            // The sale amount is converted to double so it is stored as a Double
                            // field.
                            indexInfo.Fields.Add(new IndexField("SaleAmount", Convert.ToDouble(opportunityIndex.SaleAmount), IndexFieldType.Double, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Currency", opportunityIndex.CurrencyId, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Campaign", opportunityIndex.CampaignId, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Comment", opportunityIndex.Comment, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Classification", opportunityIndex.Classification, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Type", opportunityIndex.TypeId, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Invoice", opportunityIndex.Invoice, IndexFieldType.String, IndexType.Analyzed, true));
                            // The creator text is derived from the owner id by IndexUtils.
                            indexInfo.Fields.Add(new IndexField("CreatedBy", IndexUtils.GetCreator(opportunityIndex.OwnerId), IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String, IndexType.Analyzed, true));

                            list.Add(indexInfo);
                        }
                        else
                        {
                            // Opportunities without a permission are marked in the database
                            // instead of being indexed.
                            UpdateIndexFields(opportunityIndex.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged at debug level; the row is left out and the loop continues.
                        m_logger.Debug("Read opportunity from database error!", ex);
                    }
                    // Sleep runs after every row, whether it was indexed, skipped or failed.
                    Sleep();
                }
                return list;
            }
        }

        /// <summary>
        /// Marks the opportunity in the database through OpportunityOps with its own access.
        /// </summary>
        public override void UpdateIndexFields(Guid entityId)
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                OpportunityOps.UpdateIndexField(source, entityId);
            }
        }

        /// <summary>
        /// Returns the ids of every opportunity that needs indexing, with one access opened and
        /// disposed for the query.
        /// </summary>
        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                return Opportunity.OpportunityOps.GetAllRequireIndexOpportunityIdsQuery(source);
            }

        }
        #endregion

        #region private methods

        /// <summary>
        /// Content is name, probability, sale amount and comment, one per line; the invariant
        /// culture makes probability 75 and amount 1234.5 always appear as "75" and "1234.5", and a
        /// null name or comment leaves a blank line.
        /// </summary>
        private string GetContent(OpportunityIndex opportunityIndex)
        {
            var content = new StringBuilder();
            content.AppendLine(opportunityIndex.Name);
            content.AppendLine(opportunityIndex.Probability.ToString(CultureInfo.InvariantCulture));
            content.AppendLine(opportunityIndex.SaleAmount.ToString(CultureInfo.InvariantCulture));
            content.AppendLine(opportunityIndex.Comment);
            return content.ToString();
        }
        #endregion

        /// <summary>
        /// One logger per class, named after OpportunityIndexDao and shared by all instances.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
