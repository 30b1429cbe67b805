/*
 * Loads the faxes listed for an entity within a date range. QueryDB returns an empty list when the
 * entity has no cached item. A company viewed under no user, or under a non-user parent, gets a
 * merged list when the fax config is set to direct-and-indirect. That list holds the company's
 * incoming and outgoing faxes plus those of its related contacts, each fax id kept once. In every
 * other case only the requested direction is read. GetContactsItems gathers the contacts' faxes,
 * and GetArgs wraps each fax with its direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Event.EventArgs;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.CommonItem;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Library.ObjectItem;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Fax.ListPanel
{
    using Fax = PELDEBEX.ServerCluster.Fax.Fax;
    public class QueryWorker : QueryWorker<NewFaxEventArgs>
    {
        public QueryWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
            : this(treeList, ServerProvider.Server.FaxDB)
        { }

        private readonly IFaxDB m_itemDB;

        public QueryWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList, IFaxDB itemDB)
        {
            m_treeList = treeList;
            m_itemDB = itemDB;
            m_itemType = ItemType.FAX;
        }

        protected override IList<NewFaxEventArgs> QueryDB(QueryParam param)
        {
            IEntityItem entityItem = CommonDB.GetEntityItem(param.Entity);

            // With no cached item for the entity there is nothing to show, so no store read is
            // made.
            if (entityItem == null)
                return new List<NewFaxEventArgs>();

            //if the item is a company, display the fax both directly and indirectly
            if (param.Entity.EntityType == EntityType.COMPANY && 
                (param.ParentEntity == null || param.ParentEntity.EntityType != EntityType.USER) &&
                PELDEBEX.Client.Config.ItemList.Fax.CompanyView == ItemListView.DIRECT_AND_INDIRECT)
            {
                IList<Fax> faxs = m_itemDB.ReadAll(param.Entity, param.ParentEntity, ItemDirection.In, param.Start, param.End);

                //according to id, select only one
                List<NewFaxEventArgs> listFaxs = new List<NewFaxEventArgs>();
                // Holds the ids already added across all four passes. Pass order decides which
                // direction a duplicate gets: company In, then company Out, then contacts In, then
                // contacts Out. For example, a fax returned by both company In and contacts Out
                // appears once and is marked In.
                Dictionary<Guid, Fax> tmpFaxs = new Dictionary<Guid, Fax>();

                foreach (Fax fax in faxs)
                {
                    Fax tmpFax = fax;
                    if (!tmpFaxs.ContainsKey(tmpFax.Id))
                    {
                        tmpFaxs.Add(tmpFax.Id, tmpFax);
                        listFaxs.Add(GetArgs(tmpFax, ItemDirection.In));
                    }
                }


                faxs = m_itemDB.ReadAll(param.Entity, param.ParentEntity, ItemDirection.Out, param.Start, param.End);

                foreach (Fax fax in faxs)
                {
                    Fax tmpFax = fax;
                    if (!tmpFaxs.ContainsKey(tmpFax.Id))
                    {
                        tmpFaxs.Add(tmpFax.Id, tmpFax);
                        listFaxs.Add(GetArgs(tmpFax, ItemDirection.Out));
                    }
                }

                Fax[] contactsFaxIn = GetContactsItems(param.Entity, ItemDirection.In, param.Start, param.End);
                foreach (Fax fax in contactsFaxIn)
                {
                    Fax tmpFax = fax;
                    // Any exception while checking or adding this fax is swallowed, and the loop
                    // moves on to the next contact fax.
                    try
                    {
                        if (!tmpFaxs.ContainsKey(tmpFax.Id))
                        {
                            tmpFaxs.Add(tmpFax.Id, tmpFax);
                            listFaxs.Add(GetArgs(tmpFax, ItemDirection.In));
                        }
                    }
                    catch { }
                }


                Fax[] contactsFaxOut = GetContactsItems(param.Entity, ItemDirection.Out, param.Start, param.End);
                foreach (Fax fax in contactsFaxOut)
                {
                    Fax tmpFax = fax;
                    try
                    {
                        if (!tmpFaxs.ContainsKey(tmpFax.Id))
                        {
                            tmpFaxs.Add(tmpFax.Id, tmpFax);
                            listFaxs.Add(GetArgs(tmpFax, ItemDirection.Out));
                        }
                    }
                    catch { }
                }

                // The list keeps the pass order above; nothing is sorted here.
                return listFaxs;
            }
            else
            {
                // This branch uses the direction from the query and does no de-duplication.
                IList<Fax> faxs = m_itemDB.ReadAll(param.Entity, param.ParentEntity, param.ItemDirection, param.Start, param.End);

                return faxs.Select(item => GetArgs(item, param.ItemDirection)).ToList();
            }

        }

        /// <summary>
        /// Reads the ids of contacts linked to the company by the COMPANY_CONTACT relation and
        /// collects each contact's faxes for one direction, read with no parent entity. A null id
        /// array yields an empty result, and contacts with no cached item are skipped. Any
        /// exception returns an empty array, dropping faxes already gathered for earlier contacts.
        /// </summary>
        private Fax[] GetContactsItems(EntityBase company, ItemDirection direction, DateTime startDate, DateTime endDate)
        {
            try
            {
                Guid[] ids = EntityRelationDB.ListAllIds(EntityType.COMPANY, company.Id, EntityType.CONTACT, EntityRelationType.COMPANY_CONTACT);
                if (ids == null)
                    return new Fax[0];

                List<Fax> itmLst = new List<Fax>();
                foreach (Guid id in ids)
                {
                    EntityBase entity = new EntityBase(EntityType.CONTACT, id);
                    // If the cached item is not a ContactItem, the cast throws and the outer catch
                    // returns an empty array.
                    ContactItem contactItem = (ContactItem)CommonDB.GetEntityItem(entity);

                    if (contactItem == null)
                        continue;

                    IList<Fax> items = m_itemDB.ReadAll(entity, null, direction, startDate, endDate);
                    itmLst.AddRange(items.ToArray());
                }
                return itmLst.ToArray();
            }
            catch
            {
                return new Fax[0];
            }
        }

        /// <summary>
        /// Pairs a fax with the direction it was read for. In the merged view this is the direction
        /// of the pass that first found it.
        /// </summary>
        private NewFaxEventArgs GetArgs(Fax item, ItemDirection direction)
        {
            return new NewFaxEventArgs(direction, item);
        }
    }
}
