/*
 * Keeps one process-wide table of fax jobs keyed by job id, guarded by a reader-writer lock so
 * lookups can run together while additions and removals run one at a time. Callers get the single
 * instance through instanceOf, then add jobs, look them up singly or as array snapshots, and
 * remove them. Removing a job also disposes it, and Dispose disposes every job still in the table.
 */
using System;
using log4net;
using System.Collections;
using System.Threading;

using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Fax
{

	public class FaxJobList : IDisposable
	{
		private ILog logger = LogManager.GetLogger(@"PELDEBEX.ServerCluster.Fax.FaxJobList");

		#region Private Member Variables
		/// <summary>
		/// Milliseconds each lock acquisition waits; ReaderWriterLock throws ApplicationException
		/// when the wait runs out, so every lookup, add and remove can fail that way under
		/// contention.
		/// </summary>
		private const int TimeOut = 10000;
		private static readonly object singletonLock = new object();
		private Hashtable faxJobMap;
		private ReaderWriterLock rwLock;
		#endregion

		#region Constructors and Destructors
		private FaxJobList()
		{
			this.init();
		}
		#endregion
    	
		#region Member Functions
		/// <summary>
		/// The lock is taken on every call, not only the first, so two threads racing here both get
		/// the same instance.
		/// </summary>
		public static FaxJobList instanceOf()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new FaxJobList();
				}
				return singleton;
			}
		}
		public void Dispose()
		{
			IDictionaryEnumerator enumerator = faxJobMap.GetEnumerator();
			while(enumerator.MoveNext())
			{
				FaxJob faxJob = (FaxJob)enumerator.Value;
				faxJob.Dispose();
			}
		}

		private void init()
		{
			this.faxJobMap = new System.Collections.Hashtable();
			this.rwLock = new System.Threading.ReaderWriterLock();
		}

		/// <summary>
		/// The ids are copied into a new array while the reader lock is held, so callers can use it
		/// after the lock is released; order follows Hashtable enumeration, not insertion.
		/// </summary>
		public string[] findAllFaxJobIds()
		{
			System.Collections.ArrayList resultList = new System.Collections.ArrayList();
			rwLock.AcquireReaderLock(TimeOut);
			try
			{
				IDictionaryEnumerator enumerator = faxJobMap.GetEnumerator();
				while (enumerator.MoveNext())
				{
					resultList.Add(((FaxJob)enumerator.Value).FaxJobId);
				}
				return (string[])resultList.ToArray(typeof(string));
			}
			finally
			{
				rwLock.ReleaseReaderLock();
			}
		}
		public FaxJob[] findAllFaxJobs()
		{
			System.Collections.ArrayList resultList = new System.Collections.ArrayList();
			rwLock.AcquireReaderLock(TimeOut);
			try
			{
				IDictionaryEnumerator enumerator = faxJobMap.GetEnumerator();
				while (enumerator.MoveNext())
				{
					resultList.Add(enumerator.Value);
				}
				return (FaxJob[])resultList.ToArray(typeof(FaxJob));
			}
			finally
			{
				rwLock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Returns null for an unknown id rather than throwing.
		/// </summary>
		public FaxJob findFaxJob(string faxJobId)
		{
			rwLock.AcquireReaderLock(TimeOut);
			try
			{
				if (faxJobMap.ContainsKey(faxJobId))
				{
					return (FaxJob)faxJobMap[faxJobId];
				}
				else
				{
					return null;
				}
			}
			finally
			{
				rwLock.ReleaseReaderLock();
			}
		}
		/// <summary>
		/// With a duplicate id the existing job is kept and its Fax is replaced only by a non-null
		/// fax; direction is used only when a new job is created.
		/// </summary>
		public FaxJob addFaxJob(string faxJobId, ItemDirection direction, Fax fax)
		{
			rwLock.AcquireWriterLock(TimeOut);
			try
			{
				if (faxJobMap.ContainsKey(faxJobId))
				{
					FaxJob jobtmp = (FaxJob)faxJobMap[faxJobId];
					if(fax != null)
					{
						jobtmp.Fax = fax;
					}
					return jobtmp;
				}
				else
				{
					FaxJob faxJob = new FaxJob(faxJobId, direction, fax);
					faxJobMap[faxJobId] = faxJob;
					return faxJob;
				}
			}
			finally
			{
				rwLock.ReleaseWriterLock();
			}
		}
		/// <summary>
		/// Unlike the other overload, an existing job also has its FaxRequestType overwritten.
		/// </summary>
		public FaxJob addFaxJob(string faxJobId, ItemDirection direction, FaxRequestType faxRequestType, Fax fax)
		{
			rwLock.AcquireWriterLock(TimeOut);
			try
			{
				if (faxJobMap.ContainsKey(faxJobId))
				{
					FaxJob jobtmp = (FaxJob)faxJobMap[faxJobId];
					jobtmp.FaxRequestType = faxRequestType;
					if(fax != null)
					{
						jobtmp.Fax = fax;
					}
					return jobtmp;
				}
				else
				{
					FaxJob faxJob = new FaxJob(faxJobId, direction, faxRequestType, fax);
					faxJobMap[faxJobId] = faxJob;
					return faxJob;
				}
			}
			finally
			{
				rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// An unknown id does nothing; a found job is disposed while the writer lock is still held.
		/// </summary>
		public void removeFaxJob(string faxJobId)
		{
			rwLock.AcquireWriterLock(TimeOut);
			try
			{
				if (faxJobMap.ContainsKey(faxJobId))
				{
					FaxJob faxJob = (FaxJob)faxJobMap[faxJobId];
					faxJobMap.Remove(faxJobId);
					faxJob.Dispose();
				}
			}
			finally
			{
				rwLock.ReleaseWriterLock();
			}
		}
		#endregion
        
		#region Member Variables
		private static FaxJobList singleton = null;

		#endregion
    }
}
