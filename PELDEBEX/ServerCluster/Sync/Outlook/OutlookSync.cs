/*
 * Connects the generic SyncEngine to an Outlook source and an InfoFlo destination, each tracked by
 * its own header records. The engine calls the sealed overrides here, and each one forwards to a
 * matching virtual hook for subclasses to override; by default the hooks do nothing and return
 * null or default values. Adding runs in three steps: write the entity on the other side, create
 * that side's header, then refresh the originating header against it. Updating writes the entity,
 * stamps the written side's header with the returned time, then refreshes the other header with
 * its own LastModified. Deleting removes the entity and then its header on one side.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Sync.Engine;

namespace PELDEBEX.ServerCluster.Sync.Outlook
{
    /// <summary>
    /// Synchronization <typeparamref name="THeaderOutlook"/>-<typeparamref name="THeaderInfoFlo"/>; <typeparamref name="TEntityOutlook"/>-<typeparamref name="TEntityInfoFlo"/>
    /// </summary>
    public class OutlookSync<THeaderOutlook, THeaderInfoFlo, TEntityOutlook, TEntityInfoFlo> : SyncEngine<THeaderOutlook, THeaderInfoFlo, OutlookSyncHeaderPair<THeaderOutlook, THeaderInfoFlo>, TEntityOutlook, TEntityInfoFlo, string, Guid>
        where THeaderOutlook : OutlookSyncHeader
        where THeaderInfoFlo : InfoFloSyncHeader
        where TEntityOutlook : IOutlookSyncEntity
        where TEntityInfoFlo : IOutlookSyncEntity
    {
        #region Protected/Overridables

        /// <summary>
        /// The default gives the engine two empty lists, so a subclass must override this before
        /// any item can be synchronized.
        /// </summary>
        protected virtual void GetOutlookAndInfoFloHeaders(out IList<THeaderOutlook> headerSrcList, out IList<THeaderInfoFlo> headerDestList)
        {
            headerSrcList = new List<THeaderOutlook>();
            headerDestList = new List<THeaderInfoFlo>();
        }
        /// <summary>
        /// Returns the new header for the side just written. Its result is passed straight to
        /// UpdateInfoFloHeader as the link partner, so the default null reaches that call
        /// unchanged.
        /// </summary>
        protected virtual THeaderOutlook AddOutlookHeader(TEntityOutlook entityOutlook, THeaderInfoFlo headerInfoFlo)
        {
            return null;
        }
        protected virtual THeaderInfoFlo AddInfoFloHeader(TEntityInfoFlo entityInfoFlo, THeaderOutlook headerOutlook)
        {
            return null;
        }
        protected virtual void UpdateOutlookHeader(THeaderOutlook headerOutlook, THeaderInfoFlo headerInfoFlo, DateTime lastModified)
        {
        }
        protected virtual void UpdateInfoFloHeader(THeaderInfoFlo headerInfoFlo, THeaderOutlook headerOutlook, DateTime lastModified)
        {
        }
        protected virtual void DeleteOutlookHeader(THeaderOutlook headerOutlook)
        {
        }
        protected virtual void DeleteInfoFloHeader(THeaderInfoFlo headerInfoFlo)
        {
        }
        /// <summary>
        /// The defaults hand the engine null for reference-type entities, since no store is read.
        /// </summary>
        protected virtual TEntityOutlook LoadEntityFromOutlook(THeaderOutlook headerOutlook)
        {
            return default(TEntityOutlook);
        }
        protected virtual TEntityInfoFlo LoadEntityFromInfoFlo(THeaderInfoFlo headerInfoFlo)
        {
            return default(TEntityInfoFlo);
        }
        /// <summary>
        /// A null result from either add hook makes the add path decline the item and skip all
        /// header work.
        /// </summary>
        protected virtual TEntityOutlook AddInfoFloEntityToOutlook(TEntityInfoFlo entityInfoFlo)
        {
            return default(TEntityOutlook);
        }
        protected virtual TEntityInfoFlo AddOutlookEntityToInfoFlo(TEntityOutlook entityOutlook)
        {
            return default(TEntityInfoFlo);
        }
        /// <summary>
        /// The returned time becomes the LastModified stored in the written side's header; the
        /// default gives DateTime.MinValue.
        /// </summary>
        protected virtual DateTime UpdateInfoFloEntityToOutlook(TEntityInfoFlo entityInfoFlo, THeaderOutlook headerOutlook)
        {
            return default(DateTime);
        }
        protected virtual DateTime UpdateOutlookEntityToInfoFlo(TEntityOutlook entityOutlook, THeaderInfoFlo headerInfoFlo)
        {
            return default(DateTime);
        }
        /// <summary>
        /// Both headers are supplied so an override can use the paired record to locate the item on
        /// the other side.
        /// </summary>
        protected virtual void DeleteEntityFromOutlook(THeaderOutlook headerOutlook, THeaderInfoFlo headerInfoFlo)
        {
        }
        protected virtual void DeleteEntityFromInfoFlo(THeaderInfoFlo headerInfoFlo, THeaderOutlook headerOutlook)
        {
        }

        #endregion

        #region Implementations

        /// <summary>
        /// The overrides are sealed, so subclasses can only change behaviour through the virtual
        /// hooks above.
        /// </summary>
        protected sealed override void GetAllHeaders(out IList<THeaderOutlook> headerSrcList, out IList<THeaderInfoFlo> headerDestList)
        {
            GetOutlookAndInfoFloHeaders(out headerSrcList, out headerDestList);
        }

        protected sealed override TEntityOutlook LoadEntityFromSrc(THeaderOutlook headerSrc)
        {
            return LoadEntityFromOutlook(headerSrc);
        }
        protected sealed override TEntityInfoFlo LoadEntityFromDest(THeaderInfoFlo headerDest)
        {
            return LoadEntityFromInfoFlo(headerDest);
        }

        protected sealed override void AddSrcEntityToDest(TEntityOutlook entityOutlook, THeaderOutlook headerOutlook)
        {
            var infoFloEntity = AddOutlookEntityToInfoFlo(entityOutlook);
            // Stopping here leaves both headers untouched, so no half-built pair is recorded for a
            // failed write.
            if (infoFloEntity == null)
            {
                m_logger.DebugFormat("Failed to add Outlook entity to InfoFlo: '{0}'.", GetSrcDisplayTitle(entityOutlook));
                DeclineItem();
                return;
            }

            m_logger.DebugFormat("Added Outlook entity to InfoFlo: '{0}'", GetSrcDisplayTitle(entityOutlook));

            m_logger.Debug("Adding InfoFlo header...");
            // The new InfoFlo header is built from the entity just returned by the store, not from
            // the Outlook entity.
            var headerInfoFlo = AddInfoFloHeader(infoFloEntity, headerOutlook);
            m_logger.Debug("Added InfoFlo header");

            m_logger.Debug("Updating Outlook header");
            // The Outlook side was not written, so it keeps its own LastModified and only gains
            // the link to the new InfoFlo header.
            UpdateOutlookHeader(headerOutlook, headerInfoFlo, headerOutlook.LastModified);
            m_logger.Debug("Updated Outlook header");
        }
        protected sealed override void AddDestEntityToSrc(TEntityInfoFlo entityInfoFlo, THeaderInfoFlo headerInfoFlo)
        {
            // Mirrors AddSrcEntityToDest with the two sides swapped, including the decline on a
            // null result.
            var outlookEntity = AddInfoFloEntityToOutlook(entityInfoFlo);
            if (outlookEntity == null)
            {
                m_logger.DebugFormat("Failed to add InfoFlo entity to Outlook: '{0}'.", GetDestDisplayTitle(entityInfoFlo));
                DeclineItem();
                return;
            }

            m_logger.DebugFormat("Added InfoFlo entity to Outlook: '{0}'", GetDestDisplayTitle(entityInfoFlo));

            m_logger.Debug("Adding Outlook header...");
            var headerOutlook = AddOutlookHeader(outlookEntity, headerInfoFlo);
            m_logger.Debug("Added Outlook header");

            m_logger.Debug("Updating InfoFlo header");
            UpdateInfoFloHeader(headerInfoFlo, headerOutlook, headerInfoFlo.LastModified);
            m_logger.Debug("Updated InfoFlo header");
        }

        protected sealed override void UpdateSrcEntityToDest(TEntityOutlook entityOutlook, OutlookSyncHeaderPair<THeaderOutlook, THeaderInfoFlo> pair)
        {
            // The time returned by the InfoFlo write is what the InfoFlo header records as its
            // last change.
            var modifiedTime = UpdateOutlookEntityToInfoFlo(entityOutlook, pair.HeaderDest);
            m_logger.DebugFormat("Updated Outlook entity to InfoFlo: LastModified='{0}'", modifiedTime);

            m_logger.Debug("Updating InfoFlo header...");
            UpdateInfoFloHeader(pair.HeaderDest, pair.HeaderSrc, modifiedTime);
            m_logger.Debug("Updated InfoFlo header");

            m_logger.Debug("Updating Outlook header...");
            // The Outlook header is refreshed with its unchanged LastModified so both headers of
            // the pair are rewritten after the sync.
            UpdateOutlookHeader(pair.HeaderSrc, pair.HeaderDest, pair.HeaderSrc.LastModified);
            m_logger.Debug("Updating Outlook header");
        }
        protected sealed override void UpdateDestEntityToSrc(TEntityInfoFlo entityInfoFlo, OutlookSyncHeaderPair<THeaderOutlook, THeaderInfoFlo> pair)
        {
            // Only the Outlook store is written here, so only the Outlook header gets the new
            // modification time.
            var modifiedTime = UpdateInfoFloEntityToOutlook(entityInfoFlo, pair.HeaderSrc);
            m_logger.DebugFormat("Updated InfoFlo entity to Outlook: LastModified='{0}'", modifiedTime);

            m_logger.Debug("Updating Outlook header...");
            UpdateOutlookHeader(pair.HeaderSrc, pair.HeaderDest, modifiedTime);
            m_logger.Debug("Updated Outlook header");

            m_logger.Debug("Updating InfoFlo header...");
            // The InfoFlo side was not written, so its header is refreshed with its existing
            // LastModified.
            UpdateInfoFloHeader(pair.HeaderDest, pair.HeaderSrc, pair.HeaderDest.LastModified);
            m_logger.Debug("Updating InfoFlo header");
        }

        /// <summary>
        /// The entity is removed before its header, and only Outlook-side records are deleted; the
        /// InfoFlo header of the pair is not touched here.
        /// </summary>
        protected sealed override void DeleteEntityFromSrc(OutlookSyncHeaderPair<THeaderOutlook, THeaderInfoFlo> pair)
        {
            DeleteEntityFromOutlook(pair.HeaderSrc, pair.HeaderDest);
            m_logger.DebugFormat("Deleted Outlook entity: Id='{0}'", GetIdLog(pair.HeaderSrc.Id));

            m_logger.Debug("Deleting Outlook header...");
            DeleteOutlookHeader(pair.HeaderSrc);
            m_logger.Debug("Deleted Outlook header");
        }
        protected sealed override void DeleteEntityFromDest(OutlookSyncHeaderPair<THeaderOutlook, THeaderInfoFlo> pair)
        {
            // Same order as DeleteEntityFromSrc: the InfoFlo entity first, then the InfoFlo
            // header, with the Outlook header left in place.
            DeleteEntityFromInfoFlo(pair.HeaderDest, pair.HeaderSrc);
            m_logger.DebugFormat("Deleted InfoFlo entity: Id='{0}'", GetIdLog(pair.HeaderDest.Id));

            m_logger.Debug("Deleting InfoFlo header...");
            DeleteInfoFloHeader(pair.HeaderDest);
            m_logger.Debug("Deleted InfoFlo header");
        }

        /// <summary>
        /// A null header logs as an empty string. Times use yyyyMMdd-HH:mm:ss, so a time of 9:05:03
        /// ends in "-09:05:03" with zero-padded fields and a 24-hour clock.
        /// </summary>
        protected override string GetHeaderSrcLog(THeaderOutlook header)
        {
            if (header == null)
                return "";
            return string.Format("Id={0}, LastModified={1:yyyyMMdd-HH:mm:ss}, LastSync={2:yyyyMMdd-HH:mm:ss}, IsDeleted={3}",
                GetIdLog(header.Id), header.LastModified, header.LastSync, header.IsDeleted ? "True" : "False");
        }
        /// <summary>
        /// Same layout as GetHeaderSrcLog, so entries from both sides line up when compared in the
        /// log.
        /// </summary>
        protected override string GetHeaderDestLog(THeaderInfoFlo header)
        {
            if (header == null)
                return "";
            return string.Format("Id={0}, LastModified={1:yyyyMMdd-HH:mm:ss}, LastSync={2:yyyyMMdd-HH:mm:ss}, IsDeleted={3}",
                GetIdLog(header.Id), header.LastModified, header.LastSync, header.IsDeleted ? "True" : "False");
        }
        /// <summary>
        /// Unlike the header log methods, there is no null check, so a null entity throws here.
        /// </summary>
        protected override string GetSrcDisplayTitle(TEntityOutlook entitySrc)
        {
            return entitySrc.DisplayTitle;
        }
        protected override string GetDestDisplayTitle(TEntityInfoFlo entityDest)
        {
            return entityDest.DisplayTitle;
        }

        #endregion

        #region Fields
        /// <summary>
        /// The logger is named after this generic class, which is found by reflection when the
        /// instance field is initialized, so no type name is written out.
        /// </summary>
        private readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
