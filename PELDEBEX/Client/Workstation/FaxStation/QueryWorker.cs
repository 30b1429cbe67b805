/*
 * Queries the workstation database for faxes in one direction between a start and end time. Each
 * fax is turned into event args for the tree list.
 */
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Access.Proxy;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Workstation.FaxStation
{
	using Fax = PELDEBEX.ServerCluster.Fax.Fax;
	/// <summary>
	/// 查询Fax (Query Worker)
	/// </summary>
	public class QueryWorker : QueryWorker<NewFaxEventArgs>
	{
		private readonly IWorkstationDB m_itemDB;

		public QueryWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
			: this(treeList, ServerProvider.Server.WorkstationDB)
		{
		}

		public QueryWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList, IWorkstationDB itemDB)
		{
			m_treeList = treeList;
			m_itemDB = itemDB;
			m_itemType = ItemType.Fax;
		}

		protected override IList<NewFaxEventArgs> QueryDB(QueryParam param)
		{
			// Start and End are passed as ISO date-time strings built by Format.formatISODateTime.
			IList<Fax> itemList = m_itemDB.ReadAll(param.ItemDirection, Format.formatISODateTime(param.Start),
								Format.formatISODateTime(param.End));
			// The copy into List<Fax> is needed because ConvertAll is a List<T> method and not
			// part of IList<T>.
			return new List<Fax>(itemList).ConvertAll(item => GetArgs(item, param));
		}

		public NewFaxEventArgs GetArgs(Fax item, QueryParam param)
		{
			// Each entry takes the query's direction and the fax's own date; the second argument
			// is always true here.
			return new NewFaxEventArgs(param.ItemDirection, true, item, item.FaxDate);
		}

	}

}
