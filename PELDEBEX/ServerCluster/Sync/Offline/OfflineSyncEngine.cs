/*
 * Synchronizes one table between two IOfflineSyncService endpoints, an offline source and a
 * destination, by filling in the hooks of the generic SyncEngine with calls on services held in a
 * SystemSyncParam. A caller hands the table, endpoints and start dates to SetWork. After that,
 * header listing, loading, inserting, updating and deleting all go through that one shared
 * parameter object. A header query that throws LargeQueryException is answered instead from a
 * downloaded result file. Each Commit override runs the base commit and then, for a batch-mode
 * endpoint, flushes the pending batch with the matching Done call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.CustomException;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.Offline
{
    public class OfflineSyncEngine : SyncEngine<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair,
        IObjectBase, IObjectBase, Guid, Guid>
    {
        private readonly ILog m_logger;
        /// <summary>
        /// Set by SetWork and read by every hook. It is null until then, and only the entity-name
        /// methods tolerate that, so SetWork must run before a sync starts.
        /// </summary>
        private SystemSyncParam m_syncParam;

        public OfflineSyncEngine()
        {
            m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // Two-way sync with all six add, update and delete flags set, so changes found on
            // either side are pushed to the other.
            this.SyncConfig = new SyncConfig
            {
                SyncMode = SyncMode.SyncByBoth,
                IsSyncAddFromDest = true,
                IsSyncAddFromSrc = true,
                IsSyncDeleteFromDest = true,
                IsSyncDeleteFromSrc = true,
                IsSyncUpdateFromDest = true,
                IsSyncUpdateFromSrc = true
            };
        }

        /// <summary>
        /// Stores the parameters for the next run and clears IfStop, so an engine stopped earlier
        /// can run again.
        /// </summary>
        public void SetWork(SystemSyncParam param, int total, int current)
        {
            m_syncParam = param;
            this.IfStop = false;
        }

        protected override int GetAverageHeaderKeys()
        {
            return 1;
        }

        protected override string GetSrcName()
        {
            return "Offline Server";
        }

        protected override string GetDestName()
        {
            return "InfoFlo Server";
        }

        protected override string GetEntityName()
        {
            // Falls back to a generic word before SetWork. Afterwards the table name serves as
            // both the singular and the plural form.
            return m_syncParam == null ? "object" : m_syncParam.TableName;
        }

        protected override string GetEntityNamePlural()
        {
            return m_syncParam == null ? "object(s)" : m_syncParam.TableName;
        }

        protected override string GetSrcDisplayTitle(IObjectBase entitySrc)
        {
            return entitySrc.Id.ToString();
        }

        protected override string GetDestDisplayTitle(IObjectBase entityDest)
        {
            return entityDest.Id.ToString();
        }

        protected override void GetAllHeaders(out IList<ObjectSyncHeader> headerSrcList,
            out IList<ObjectSyncHeader> headerDestList)
        {
            // When the source query is too large it throws LargeQueryException, and its Message is
            // used as the name of a result file. That file is downloaded and deserialized to give
            // the same header list.
            try
            {
                headerSrcList = m_syncParam.SyncSrc.GetHeaderList(m_syncParam.TableName, m_syncParam.SrcFrom);
            }
            catch (LargeQueryException le)
            {
                headerSrcList = m_syncParam.QueryResultTransferSrc.GetCustomList(le.Message);
            }

            try
            {
                // Unless IsSyncAllUsers is set, destination headers are limited to UserId. The
                // source query takes no user argument.
                headerDestList = !m_syncParam.OfflineSyncConfig.IsSyncAllUsers
                    ? m_syncParam.SyncDest.GetHeaderList(m_syncParam.UserId, m_syncParam.TableName,
                        m_syncParam.DestFrom)
                    : m_syncParam.SyncDest.GetHeaderList(m_syncParam.TableName, m_syncParam.DestFrom);
            }
            catch (LargeQueryException le)
            {
                headerDestList = m_syncParam.QueryResultTransferDest.GetCustomList(le.Message);
            }
        }

        protected override IObjectBase LoadEntityFromSrc(ObjectSyncHeader headerSrc)
        {
            return m_syncParam.SyncSrc.Load(m_syncParam.TableName, headerSrc.Id);
        }

        protected override IObjectBase LoadEntityFromDest(ObjectSyncHeader headerDest)
        {
            return m_syncParam.SyncDest.Load(m_syncParam.TableName, headerDest.Id);
        }

        protected override void AddSrcEntityToDest(IObjectBase entitySrc, ObjectSyncHeader headerSrc)
        {
            m_syncParam.SyncDest.Insert(m_syncParam.TableName, entitySrc);
        }

        protected override void AddDestEntityToSrc(IObjectBase entityDest, ObjectSyncHeader headerDest)
        {
            m_syncParam.SyncSrc.Insert(m_syncParam.TableName, entityDest);
        }

        protected override void UpdateSrcEntityToDest(IObjectBase entitySrc, ObjectSyncHeaderPair pair)
        {
            // Updates pass the entity to write plus the target side's own header, taken from the
            // pair.
            m_syncParam.SyncDest.Update(m_syncParam.TableName, entitySrc, pair.HeaderDest);
        }

        protected override void UpdateDestEntityToSrc(IObjectBase entityDest, ObjectSyncHeaderPair pair)
        {
            m_syncParam.SyncSrc.Update(m_syncParam.TableName, entityDest, pair.HeaderSrc);
        }

        protected override void DeleteEntityFromSrc(ObjectSyncHeaderPair pair)
        {
            // Delete passes the other side's header first and the header of the side being deleted
            // from second. DeleteEntityFromDest below keeps the same order with the roles swapped.
            m_syncParam.SyncSrc.Delete(m_syncParam.TableName, pair.HeaderDest, pair.HeaderSrc);
        }

        protected override void DeleteEntityFromDest(ObjectSyncHeaderPair pair)
        {
            m_syncParam.SyncDest.Delete(m_syncParam.TableName, pair.HeaderSrc, pair.HeaderDest);
        }

        // commit after change dest
        public override bool CommitDestListAdd(IList<ObjectSyncHeader> addToDestList, int total, ref int current)
        {
            // The base commit runs first, so the queued inserts are handed to the service before
            // InsertDone flushes the batch. A flush failure is logged, reported through
            // OnSyncException and returns false even if the base returned true. Otherwise the base
            // result stands, so a base false with a good flush still yields false.
            var ret = base.CommitDestListAdd(addToDestList, total, ref current);

            // Without batch mode nothing is pending to flush, and the base result is returned as
            // is.
            if (m_syncParam.SyncDest.IsEnableBatchMode)
            {
                try
                {
                    m_syncParam.SyncDest.InsertDone();
                }
                catch (Exception e)
                {
                    m_logger.Error("Failed to commit dest list add!", e);
                    OnSyncException(e);
                    return false;
                }
            }

            return ret;
        }

        public override bool CommitDestListUpdate(IList<ObjectSyncHeaderPair> updateToDestList, int total,
            ref int current)
        {
            // Same pattern as the add commit, finishing the destination update batch with
            // UpdateDone.
            var ret = base.CommitDestListUpdate(updateToDestList, total, ref current);

            if (m_syncParam.SyncDest.IsEnableBatchMode)
            {
                try
                {
                    m_syncParam.SyncDest.UpdateDone();
                }
                catch (Exception e)
                {
                    m_logger.Error("Failed to commit dest list update!", e);
                    OnSyncException(e);
                    return false;
                }
            }

            return ret;
        }

        public override bool CommitDestListDelete(IList<ObjectSyncHeaderPair> deleteFromDestList, int total,
            ref int current)
        {
            // Same pattern again, closing destination deletes with DeleteDone.
            var ret = base.CommitDestListDelete(deleteFromDestList, total, ref current);

            if (m_syncParam.SyncDest.IsEnableBatchMode)
            {
                try
                {
                    m_syncParam.SyncDest.DeleteDone();
                }
                catch (Exception e)
                {
                    m_logger.Error("Failed to commit dest list delete!", e);
                    OnSyncException(e);
                    return false;
                }
            }

            return ret;
        }

        // commit after change src
        public override bool CommitSrcListAdd(IList<ObjectSyncHeader> addToSrcList, int total, ref int current)
        {
            // Mirrors the destination commits. The source service's own IsEnableBatchMode decides
            // whether InsertDone is called, independent of the destination setting.
            var ret = base.CommitSrcListAdd(addToSrcList, total, ref current);

            if (m_syncParam.SyncSrc.IsEnableBatchMode)
            {
                try
                {
                    m_syncParam.SyncSrc.InsertDone();
                }
                catch (Exception e)
                {
                    m_logger.Error("Failed to commit src list add!", e);
                    OnSyncException(e);
                    return false;
                }
            }

            return ret;
        }

        public override bool CommitSrcListUpdate(IList<ObjectSyncHeaderPair> updateToSrcList, int total, ref int current)
        {
            // Source updates are flushed with UpdateDone under the same failure rule.
            var ret = base.CommitSrcListUpdate(updateToSrcList, total, ref current);

            if (m_syncParam.SyncSrc.IsEnableBatchMode)
            {
                try
                {
                    m_syncParam.SyncSrc.UpdateDone();
                }
                catch (Exception e)
                {
                    m_logger.Error("Failed to commit src list update!", e);
                    OnSyncException(e);
                    return false;
                }
            }

            return ret;
        }

        public override bool CommitSrcListDelete(IList<ObjectSyncHeaderPair> deleteFromSrcList, int total, ref int current)
        {
            // Source deletes are flushed with DeleteDone under the same failure rule.
            var ret = base.CommitSrcListDelete(deleteFromSrcList, total, ref current);

            if (m_syncParam.SyncSrc.IsEnableBatchMode)
            {
                try
                {
                    m_syncParam.SyncSrc.DeleteDone();
                }
                catch (Exception e)
                {
                    m_logger.Error("Failed to commit src list delete!", e);
                    OnSyncException(e);
                    return false;
                }
            }

            return ret;
        }
    }
}
