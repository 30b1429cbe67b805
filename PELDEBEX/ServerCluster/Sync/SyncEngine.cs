using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using PELDEBEX.ServerCluster.Sync.Engine;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>What the engine reads of a header to pair it with the other side and to see what changed.</summary>
    public interface ISyncHeader
    {
        /// <summary>The key shared with the partner header on the other side; null when it has none (yet).</summary>
        object SyncKey { get; }

        /// <summary>Had a partner on the other side once (so a missing partner means it was deleted there).</summary>
        bool IsSyncLinked { get; }

        /// <summary>Changed since the last sync.</summary>
        bool IsSyncChanged { get; }

        bool IsSyncDeleted { get; }

        /// <summary>When it last changed; of two changed partners the later wins.</summary>
        DateTime SyncTime { get; }
    }

    /// <summary>The two headers of one item; one side is null when the item is only on the other.</summary>
    public interface ISyncHeaderPair<THeaderSrc, THeaderDest>
    {
        THeaderSrc HeaderSrc { get; }
        THeaderDest HeaderDest { get; }
    }

    public enum SyncMode
    {
        /// <summary>Changes go both ways.</summary>
        SyncByBoth
    }

    /// <summary>Which kinds of change the engine carries, per direction.</summary>
    public class SyncConfig
    {
        public SyncMode SyncMode { get; set; }
        public bool IsSyncAddFromSrc { get; set; }
        public bool IsSyncAddFromDest { get; set; }
        public bool IsSyncUpdateFromSrc { get; set; }
        public bool IsSyncUpdateFromDest { get; set; }
        public bool IsSyncDeleteFromSrc { get; set; }
        public bool IsSyncDeleteFromDest { get; set; }
    }

    public delegate void SyncMessageEventHandler(object sender, string message);
    public delegate void SyncProgressEventHandler(object sender, int total, int current, string message);
    public delegate void SyncExceptionEventHandler(object sender, Exception ex);

    /// <summary>
    /// Two-way sync of one kind of item between a source and a destination: both header lists are read
    /// (GetAllHeaders), paired by SyncKey and sorted into a ChangeList, whose lists the Commit methods carry
    /// out through the entity hooks of the subclass, reporting each item through SyncProgress.
    /// </summary>
    public abstract class SyncEngine<THeaderSrc, THeaderDest, THeaderPair, TEntitySrc, TEntityDest, TKeySrc, TKeyDest>
        where THeaderSrc : class, ISyncHeader
        where THeaderDest : class, ISyncHeader
        where THeaderPair : ISyncHeaderPair<THeaderSrc, THeaderDest>
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private volatile bool m_ifStop;
        private bool m_declined;

        public event SyncMessageEventHandler SyncStart;
        public event SyncProgressEventHandler SyncProgress;
        public event SyncExceptionEventHandler SyncException;
        public event SyncMessageEventHandler SyncDone;

        public SyncConfig SyncConfig { get; set; } = new SyncConfig();

        /// <summary>Set by StopSync; the commits stop before their next item.</summary>
        protected bool IfStop { get { return m_ifStop; } set { m_ifStop = value; } }

        #region Hooks

        protected abstract void GetAllHeaders(out IList<THeaderSrc> headerSrcList, out IList<THeaderDest> headerDestList);
        protected abstract TEntitySrc LoadEntityFromSrc(THeaderSrc headerSrc);
        protected abstract TEntityDest LoadEntityFromDest(THeaderDest headerDest);
        protected abstract void AddSrcEntityToDest(TEntitySrc entitySrc, THeaderSrc headerSrc);
        protected abstract void AddDestEntityToSrc(TEntityDest entityDest, THeaderDest headerDest);
        protected abstract void UpdateSrcEntityToDest(TEntitySrc entitySrc, THeaderPair pair);
        protected abstract void UpdateDestEntityToSrc(TEntityDest entityDest, THeaderPair pair);
        protected abstract void DeleteEntityFromSrc(THeaderPair pair);
        protected abstract void DeleteEntityFromDest(THeaderPair pair);
        protected abstract string GetSrcDisplayTitle(TEntitySrc entitySrc);
        protected abstract string GetDestDisplayTitle(TEntityDest entityDest);

        /// <summary>Keys per header, to size the pairing table.</summary>
        protected virtual int GetAverageHeaderKeys() { return 1; }
        protected virtual string GetSrcName() { return "source"; }
        protected virtual string GetDestName() { return "destination"; }
        protected virtual string GetEntityName() { return "item"; }
        protected virtual string GetEntityNamePlural() { return "items"; }
        protected virtual string GetHeaderSrcLog(THeaderSrc header) { return header == null ? "" : GetIdLog(header.SyncKey); }
        protected virtual string GetHeaderDestLog(THeaderDest header) { return header == null ? "" : GetIdLog(header.SyncKey); }

        protected string GetIdLog(object id) { return id == null ? "(none)" : id.ToString(); }

        #endregion

        #region Run

        /// <summary>Clears the stop flag and reports the start; with ifRun, also runs the whole sync now.</summary>
        public void StartSync(bool ifRun)
        {
            IfStop = false;
            SyncStart?.Invoke(this, string.Format("Synchronizing {0} between {1} and {2}...", GetEntityNamePlural(), GetSrcName(), GetDestName()));
            if (!ifRun)
                return;
            ChangeList<THeaderSrc, THeaderDest, THeaderPair> list = FindChangeList();
            int total = list.Count, current = 0;
            bool ok = CommitDestListAdd(list.AddToDestList, total, ref current)
                & CommitDestListUpdate(list.UpdateToDestList, total, ref current)
                & CommitDestListDelete(list.DeleteFromDestList, total, ref current)
                & CommitSrcListAdd(list.AddToSrcList, total, ref current)
                & CommitSrcListUpdate(list.UpdateToSrcList, total, ref current)
                & CommitSrcListDelete(list.DeleteFromSrcList, total, ref current);
            SyncDone?.Invoke(this, IfStop ? "Synchronization stopped." : ok ? string.Format("Synchronized {0} {1}.", current, GetEntityNamePlural())
                : "Synchronization finished with errors.");
        }

        public void StopSync()
        {
            IfStop = true;
        }

        /// <summary>Called by an entity hook that leaves its item as it was: the item is not counted or reported as synced.</summary>
        protected void DeclineItem()
        {
            m_declined = true;
        }

        protected void OnSyncException(Exception ex)
        {
            m_log.Error("Sync error", ex);
            SyncException?.Invoke(this, ex);
        }

        /// <summary>
        /// Pairs the headers of both sides by SyncKey and sorts out the work. A header alone on its side is added to
        /// the other side, unless it was linked once (its partner was deleted there: it is deleted too). Of a pair,
        /// a deleted side deletes the other; otherwise the changed side updates the other, the later of two
        /// changed ones winning, and two changed at the same time are taken as equal.
        /// </summary>
        public ChangeList<THeaderSrc, THeaderDest, THeaderPair> FindChangeList()
        {
            IList<THeaderSrc> srcList;
            IList<THeaderDest> destList;
            GetAllHeaders(out srcList, out destList);
            SyncConfig c = SyncConfig;
            var list = new ChangeList<THeaderSrc, THeaderDest, THeaderPair>();
            var srcByKey = new Dictionary<object, THeaderSrc>(Math.Max(1, srcList.Count * GetAverageHeaderKeys()));
            foreach (THeaderSrc s in srcList)
                if (s.SyncKey != null)
                    srcByKey[s.SyncKey] = s;
            var paired = new HashSet<THeaderSrc>();
            foreach (THeaderDest d in destList)
            {
                THeaderSrc s;
                if (d.SyncKey == null || !srcByKey.TryGetValue(d.SyncKey, out s))
                {
                    if (d.IsSyncLinked)
                    {
                        if (!d.IsSyncDeleted && c.IsSyncDeleteFromSrc)
                            list.DeleteFromDestList.Add(Pair(null, d));
                    }
                    else if (d.IsSyncChanged && c.IsSyncAddFromDest)
                        list.AddToSrcList.Add(d);
                    continue;
                }
                paired.Add(s);
                if (s.IsSyncDeleted && d.IsSyncDeleted)
                    continue;
                if (s.IsSyncDeleted || d.IsSyncDeleted)
                {
                    if (s.IsSyncDeleted && s.IsSyncChanged && c.IsSyncDeleteFromSrc)
                        list.DeleteFromDestList.Add(Pair(s, d));
                    else if (d.IsSyncDeleted && d.IsSyncChanged && c.IsSyncDeleteFromDest)
                        list.DeleteFromSrcList.Add(Pair(s, d));
                    continue;
                }
                bool srcWins = s.IsSyncChanged && (!d.IsSyncChanged || s.SyncTime > d.SyncTime);
                bool destWins = d.IsSyncChanged && (!s.IsSyncChanged || d.SyncTime > s.SyncTime);
                if (srcWins && c.IsSyncUpdateFromSrc)
                    list.UpdateToDestList.Add(Pair(s, d));
                else if (destWins && c.IsSyncUpdateFromDest)
                    list.UpdateToSrcList.Add(Pair(s, d));
            }
            foreach (THeaderSrc s in srcList)
            {
                if (paired.Contains(s))
                    continue;
                if (s.IsSyncLinked)
                {
                    if (!s.IsSyncDeleted && c.IsSyncDeleteFromDest)
                        list.DeleteFromSrcList.Add(Pair(s, null));
                }
                else if (s.IsSyncChanged && c.IsSyncAddFromSrc)
                    list.AddToDestList.Add(s);
            }
            m_log.DebugFormat("{0}: {1} change(s) found.", GetEntityNamePlural(), list.Count);
            return list;
        }

        private static THeaderPair Pair(THeaderSrc s, THeaderDest d)
        {
            return (THeaderPair)Activator.CreateInstance(typeof(THeaderPair), s, d);
        }

        #endregion

        #region Commit

        public virtual bool CommitDestListAdd(IList<THeaderSrc> addToDestList, int total, ref int current)
        {
            return Commit(addToDestList, total, ref current, h =>
            {
                TEntitySrc e = Loaded(LoadEntityFromSrc(h), GetHeaderSrcLog(h));
                AddSrcEntityToDest(e, h);
                return string.Format("Added {0} '{1}' to {2}.", GetEntityName(), GetSrcDisplayTitle(e), GetDestName());
            });
        }

        public virtual bool CommitDestListUpdate(IList<THeaderPair> updateToDestList, int total, ref int current)
        {
            return Commit(updateToDestList, total, ref current, p =>
            {
                TEntitySrc e = Loaded(LoadEntityFromSrc(p.HeaderSrc), GetHeaderSrcLog(p.HeaderSrc));
                UpdateSrcEntityToDest(e, p);
                return string.Format("Updated {0} '{1}' in {2}.", GetEntityName(), GetSrcDisplayTitle(e), GetDestName());
            });
        }

        public virtual bool CommitDestListDelete(IList<THeaderPair> deleteFromDestList, int total, ref int current)
        {
            return Commit(deleteFromDestList, total, ref current, p =>
            {
                DeleteEntityFromDest(p);
                return string.Format("Deleted {0} [{1}] from {2}.", GetEntityName(), GetHeaderDestLog(p.HeaderDest), GetDestName());
            });
        }

        public virtual bool CommitSrcListAdd(IList<THeaderDest> addToSrcList, int total, ref int current)
        {
            return Commit(addToSrcList, total, ref current, h =>
            {
                TEntityDest e = Loaded(LoadEntityFromDest(h), GetHeaderDestLog(h));
                AddDestEntityToSrc(e, h);
                return string.Format("Added {0} '{1}' to {2}.", GetEntityName(), GetDestDisplayTitle(e), GetSrcName());
            });
        }

        public virtual bool CommitSrcListUpdate(IList<THeaderPair> updateToSrcList, int total, ref int current)
        {
            return Commit(updateToSrcList, total, ref current, p =>
            {
                TEntityDest e = Loaded(LoadEntityFromDest(p.HeaderDest), GetHeaderDestLog(p.HeaderDest));
                UpdateDestEntityToSrc(e, p);
                return string.Format("Updated {0} '{1}' in {2}.", GetEntityName(), GetDestDisplayTitle(e), GetSrcName());
            });
        }

        public virtual bool CommitSrcListDelete(IList<THeaderPair> deleteFromSrcList, int total, ref int current)
        {
            return Commit(deleteFromSrcList, total, ref current, p =>
            {
                DeleteEntityFromSrc(p);
                return string.Format("Deleted {0} [{1}] from {2}.", GetEntityName(), GetHeaderSrcLog(p.HeaderSrc), GetSrcName());
            });
        }

        /// <summary>Runs one step per item; a failing item is reported and the rest still run, a declined one is passed over.
        /// False when any failed or a stop came.</summary>
        private bool Commit<T>(IList<T> list, int total, ref int current, Func<T, string> step)
        {
            bool ok = true;
            foreach (T item in list)
            {
                if (IfStop)
                    return false;
                try
                {
                    m_declined = false;
                    string message = step(item);
                    if (!m_declined)
                        SyncProgress?.Invoke(this, total, ++current, message);
                }
                catch (Exception ex)
                {
                    ok = false;
                    current++;
                    OnSyncException(ex);
                }
            }
            return ok;
        }

        private TEntity Loaded<TEntity>(TEntity entity, string header)
        {
            if (entity == null)
                throw new InvalidOperationException(string.Format("The {0} [{1}] could not be loaded.", GetEntityName(), header));
            return entity;
        }

        #endregion
    }
}
