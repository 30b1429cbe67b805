using System;

namespace PELDEBEX.ServerCluster.Sync.Engine
{
    /// <summary>What the Outlook sync shows of an item in a sync title.</summary>
    public interface IOutlookSyncEntity
    {
        string DisplayTitle { get; }
    }

    /// <summary>The sync state of an Outlook item (by its Outlook entry id), linked to its own item by InfoFloId.</summary>
    public class OutlookSyncHeader : ISyncHeader
    {
        public string Id { get; set; }
        public Guid InfoFloId { get; set; }
        public DateTime LastModified { get; set; }
        public DateTime LastSync { get; set; }
        public bool IsDeleted { get; set; }

        object ISyncHeader.SyncKey { get { return InfoFloId == Guid.Empty ? null : (object)InfoFloId; } }
        bool ISyncHeader.IsSyncLinked { get { return InfoFloId != Guid.Empty; } }
        bool ISyncHeader.IsSyncChanged { get { return LastModified > LastSync; } }
        bool ISyncHeader.IsSyncDeleted { get { return IsDeleted; } }
        DateTime ISyncHeader.SyncTime { get { return LastModified; } }
    }

    /// <summary>The sync state of an item of this program, linked to its Outlook item by OutlookId.</summary>
    public class InfoFloSyncHeader : ISyncHeader
    {
        public Guid Id { get; set; }
        public string OutlookId { get; set; }
        public DateTime LastModified { get; set; }
        public DateTime LastSync { get; set; }
        public bool IsDeleted { get; set; }

        object ISyncHeader.SyncKey { get { return Id; } }
        bool ISyncHeader.IsSyncLinked { get { return !string.IsNullOrEmpty(OutlookId); } }
        bool ISyncHeader.IsSyncChanged { get { return LastModified > LastSync; } }
        bool ISyncHeader.IsSyncDeleted { get { return IsDeleted; } }
        DateTime ISyncHeader.SyncTime { get { return LastModified; } }
    }

    public class OutlookSyncHeaderPair<THeaderOutlook, THeaderInfoFlo> : ISyncHeaderPair<THeaderOutlook, THeaderInfoFlo>
    {
        public OutlookSyncHeaderPair(THeaderOutlook headerSrc, THeaderInfoFlo headerDest)
        {
            HeaderSrc = headerSrc;
            HeaderDest = headerDest;
        }

        public THeaderOutlook HeaderSrc { get; private set; }
        public THeaderInfoFlo HeaderDest { get; private set; }
    }
}
