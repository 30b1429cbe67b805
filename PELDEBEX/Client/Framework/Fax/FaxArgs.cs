/*
 * Event and drag payloads for the fax lists and the fax viewer. NewFaxEventArgs is the central
 * one: it wraps a server fax with its direction, known and read state and timestamp, and derives
 * the list row key, item id and highlight from them. The association, drag and viewer payloads
 * carry arrays or single instances of it, and the remaining classes hold a status record, a
 * timestamp, visibility flags or a saved file path.
 */
using System;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Framework.Fax.Action.EventArgs
{
    /// <summary>A fax as a row of the fax lists: the fax, its direction and the user's new-item state.</summary>
    [Serializable]
    public class NewFaxEventArgs : System.EventArgs, IItemArgs
    {
        /// <summary>
        /// Defaults to known and read and takes the timestamp from the fax itself, so fax must not
        /// be null here.
        /// </summary>
        public NewFaxEventArgs(ItemDirection direction, ServerCluster.Fax.Fax fax)
            : this(direction, true, fax, true, fax.Timestamp) { }

        /// <summary>
        /// Treats the fax as already read; use the five-argument constructor to mark it unread.
        /// </summary>
        public NewFaxEventArgs(ItemDirection direction, bool isKnown, ServerCluster.Fax.Fax fax, DateTime timestamp)
            : this(direction, isKnown, fax, true, timestamp) { }

        public NewFaxEventArgs(ItemDirection direction, bool isKnown, ServerCluster.Fax.Fax fax, bool isRead, DateTime timestamp)
        {
            ItemDirection = direction;
            IsKnown = isKnown;
            Fax = fax;
            IsRead = isRead;
            ItemTimestamp = timestamp;
        }

        /// <summary>The row key of a fax.</summary>
        public static string GetId(Guid faxId)
        {
            // The key is the text Fax. followed by the Guid in its default hyphenated form; UID
            // calls this same method, so a key built here from a fax id matches that fax's row.
            return "Fax." + faxId;
        }

        /// <summary>
        /// Fax can be replaced, which changes ItemId, UID and CommentId with it, while
        /// ItemDirection and ItemTimestamp keep the values given at construction.
        /// </summary>
        public ServerCluster.Fax.Fax Fax { get; set; }
        public ItemDirection ItemDirection { get; private set; }
        public bool IsKnown { get; set; }
        public bool IsRead { get; set; }
        public DateTime ItemTimestamp { get; private set; }
        public string BinaryFilePath { get; set; }
        public Guid ItemId { get { return Fax.Id; } }
        /// <summary>
        /// Reads and writes straight through to the wrapped fax, so setting CommentId changes the
        /// Fax object itself; this and the other Fax-derived members throw if Fax is null.
        /// </summary>
        public Guid CommentId { get { return Fax.CommentId; } set { Fax.CommentId = value; } }

        public string UID { get { return GetId(Fax.Id); } }
        /// <summary>
        /// Always null, so a fax row never names a parent row.
        /// </summary>
        public string ParentID { get { return null; } }
        public int ImageIndex { get; set; }
        /// <summary>
        /// The inverse of IsRead: an unread fax is highlighted, and setting IfHighlight to true
        /// sets IsRead to false.
        /// </summary>
        public bool IfHighlight { get { return !IsRead; } set { IsRead = !value; } }
    }

    /// <summary>A fax's new state from the fax server (Fax.Action.EventKeys.UpdateStatus).</summary>
    public class UpdateFaxEventArgs : System.EventArgs
    {
        public UpdateFaxEventArgs(FaxClientRecord faxClientRecord)
        {
            FaxClientRecord = faxClientRecord;
        }

        public FaxClientRecord FaxClientRecord { get; private set; }
    }

    /// <summary>Faxes to link to an entity (Fax.LogPanel.SupportedKeys.Associate).</summary>
    public class AssociateEventArgs : System.EventArgs
    {
        public AssociateEventArgs(string source, NewFaxEventArgs[] faxes, EntityType entityType, IEntityItem entity, EntityType parentType, IEntityItem parent)
        {
            Source = source;
            Faxes = faxes;
            Entity = entity;
            Parent = parent;
        }

        public string Source { get; private set; }
        public NewFaxEventArgs[] Faxes { get; private set; }
        public IEntityItem Entity { get; private set; }
        public IEntityItem Parent { get; private set; }
    }
}

namespace PELDEBEX.Client.Framework.Fax.Action.DragItems
{
    /// <summary>Something dragged out of a list.</summary>
    [Serializable]
    public abstract class DragItem
    {
    }

    /// <summary>Faxes dragged or copied from a fax list.</summary>
    [Serializable]
    public class FaxDragItem : DragItem
    {
        /// <summary>
        /// DragItem, this class and NewFaxEventArgs are all marked Serializable, so the dragged
        /// faxes can be serialized wherever the wrapped fax types allow it.
        /// </summary>
        public FaxDragItem(string source, EventArgs.NewFaxEventArgs[] faxes)
        {
            Source = source;
            Faxes = faxes;
        }

        public string Source { get; private set; }
        public EventArgs.NewFaxEventArgs[] Faxes { get; private set; }
    }
}

namespace PELDEBEX.Client.Framework.Fax.Viewer.EventArgs
{
    using PELDEBEX.Client.Framework.Fax.Action.EventArgs;

    /// <summary>The fax to show in the viewer (Fax.Viewer.SupportedKeys.LoadFaxCtrl).</summary>
    public class LoadFaxEventArgs : System.EventArgs
    {
        public LoadFaxEventArgs(NewFaxEventArgs fax, bool ifCleanAfterDispose)
        {
            Fax = fax;
            IfCleanAfterDispose = ifCleanAfterDispose;
        }

        public NewFaxEventArgs Fax { get; private set; }
        public bool IfCleanAfterDispose { get; private set; }
    }

    /// <summary>How far the fax shown in the viewer has come down (Fax.Viewer.SupportedKeys.Loading).</summary>
    public class LoadingFaxlEventArgs : System.EventArgs
    {
        public LoadingFaxlEventArgs(string subject, string from, string to, DateTime faxDate, long totalSize, long currentSize)
        {
            TotalSize = totalSize;
            CurrentSize = currentSize;
        }

        /// <summary>
        /// Progress is read as CurrentSize out of TotalSize; for example, 512 of 2048 means a
        /// quarter has arrived.
        /// </summary>
        public long TotalSize { get; private set; }
        public long CurrentSize { get; private set; }
    }
}

namespace PELDEBEX.Client.Framework.Fax.Viewer.EventArgs
{
    using PELDEBEX.Client.Framework.Fax.Action.EventArgs;

    /// <summary>When the viewer last loaded a fax (Fax.Viewer.SupportedKeys.GetLastTimestamp).</summary>
    public class GetLastTimestampEventArgs : System.EventArgs
    {
        public GetLastTimestampEventArgs(DateTime timestamp)
        {
            LastTimestamp = timestamp;
        }

        public DateTime LastTimestamp { get; private set; }
    }

    /// <summary>Which parts of the viewer show (Fax.Viewer.SupportedKeys.SetVisibleFaxCtrl).</summary>
    public class SetVisibleArgs : System.EventArgs
    {
        /// <summary>
        /// Both flags default to false, so a new SetVisibleArgs asks for neither header nor footer
        /// unless they are set.
        /// </summary>
        public bool IfHeaderVisible { get; set; }
        public bool IfFooterVisible { get; set; }
    }

    /// <summary>The viewer saved a changed file of the fax (Fax.Viewer.EventKeys.TiffViewerModified).</summary>
    public class TiffViewerModifiedEventArgs : System.EventArgs
    {
        public TiffViewerModifiedEventArgs(NewFaxEventArgs fax, string path)
        {
            Fax = fax;
            Path = path;
        }

        public NewFaxEventArgs Fax { get; private set; }
        public string Path { get; private set; }
    }
}
