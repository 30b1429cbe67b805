/*
 * Stores and reads recordings together with their audio and the entities they belong to. Insert
 * runs in a fixed order: the local audio file goes to the depot first so its id can be saved on
 * the recording, the recording row is inserted to obtain its id, and that id then keys the item
 * relations and the optional new-item row. Read rebuilds a RecordingLong from the row and its
 * relations. GetFilePath turns a recording id into a file path on this server. Bitrate lists the
 * compression rates offered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELDEBEX.ServerCluster.BinaryFile;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Recording
{
    /// <summary>A recorded call, voicemail or dictation; its audio is a depot file (CVbinaryFileId), or for
    /// recordings imported from the phone system the file that CVname names.</summary>
    [Serializable]
    [Item("Recording")]
    public class Recording : ObjectBase<Recording>, IIndexItem
    {
        /// <summary>
        /// Holds a RecordingType member name; defaults to "Recording".
        /// </summary>
        [Field("CVtype")] private string type = RecordingType.Recording.ToString();
        [Field("CVindexUpdate")] private string indexUpdate = DBIndexUpdateMethod.None.ToString();

        public RecordingType TypeEnum
        {
            // Enum.Parse throws ArgumentException when the stored name is not a RecordingType
            // member.
            get { return (RecordingType)Enum.Parse(typeof(RecordingType), type); }
            set { type = value.ToString(); }
        }

        [Field("CVname")] public string Name { get; set; }
        [Field("CVstartTime")] public DateTime StartTime { get; set; }
        [Field("CVendTime")] public DateTime EndTime { get; set; }
        [Field("CVduration")] public int Duration { get; set; }
        [Field("CVsize")] public long Size { get; set; }
        [Field("CVcommentId")] public Guid CommentId { get; set; }
        [Field("CVbinaryFileId")] public Guid BinaryFileId { get; set; }

        public DBIndexUpdateMethod IndexUpdate
        {
            get { return (DBIndexUpdateMethod)Enum.Parse(typeof(DBIndexUpdateMethod), indexUpdate); }
            set { indexUpdate = value.ToString(); }
        }
    }

    /// <summary>A recording with the entities it belongs to and, on insert, the local file of its audio.</summary>
    [Serializable]
    public class RecordingLong
    {
        public Recording Recording { get; set; }
        public IList<EntityBase> ItemEntities { get; set; }
        public EntityBase ParentEntity { get; set; }
        /// <summary>
        /// Outgoing is also what Read reports when a recording has no relations.
        /// </summary>
        public ItemDirection Direction { get; set; } = ItemDirection.Outgoing;
        /// <summary>
        /// Only Insert reads this; when it is null, BinaryFileId keeps whatever the caller set.
        /// </summary>
        public string TempLoc { get; set; }
    }

    /// <summary>A compression rate offered for recordings (bits per second).</summary>
    public struct Bitrate
    {
        public int Rate;
        public string Name;

        /// <summary>
        /// Integer division drops the remainder: 16000 gives "16 kbps", and 22050 would give "22
        /// kbps".
        /// </summary>
        public Bitrate(int rate) { Rate = rate; Name = rate / 1000 + " kbps"; }

        public static Bitrate[] getBitrateList()
        {
            // Builds a new array on every call, so a caller can change it without affecting other
            // callers.
            return new[] { new Bitrate(16000), new Bitrate(32000), new Bitrate(64000), new Bitrate(128000) };
        }

        public override string ToString() { return Name; }
    }

    public static partial class RecordingOps
    {
        /// <summary>Stores the audio file, the recording, its item relations and its new-item row.</summary>
        public static Guid Insert(Access access, RecordingLong recordingLong, ItemNew itemNew)
        {
            Recording recording = recordingLong.Recording;
            // Without a temp file the recording keeps the BinaryFileId it came with, and if that
            // is empty GetFilePath falls back to Name.
            if (recordingLong.TempLoc != null)
                recording.BinaryFileId = BinaryFileOps.Store(access, recordingLong.TempLoc, ItemType.Recording.ToString());
            // Must come before the relations and the new-item row, because both need the new id.
            recording.Id = EntityDao<Recording>.Insert(access, recording);

            List<ItemRelation> relations = new List<ItemRelation>();
            // A null entity list counts as empty, and every relation carries the wrapper's single
            // Direction.
            foreach (EntityBase entity in recordingLong.ItemEntities ?? new EntityBase[0])
                relations.Add(new ItemRelation(entity.EntityType, entity.Id, ItemType.Recording, recording.Id, recordingLong.Direction));
            // Skips the relation insert entirely when there are no entities.
            if (relations.Count > 0)
                ItemRelationOps.Insert(access, relations);

            if (itemNew != null)
            {
                // The caller's ItemNew is changed in place to point at the new recording.
                itemNew.ItemId = recording.Id;
                EntityDao<ItemNew>.Insert(access, itemNew);
            }
            return recording.Id;
        }

        public static RecordingLong Read(Access access, Guid id)
        {
            Recording recording = EntityDao<Recording>.Read(access, id);
            if (recording == null)
                return null;
            List<EntityBase> entities = new List<EntityBase>();
            ItemDirection direction = ItemDirection.Outgoing;
            foreach (ItemRelation relation in ItemRelationOps.LoadAll(access, ItemType.Recording, id))
            {
                entities.Add(new EntityBase(relation.LeftType, relation.LeftId));
                // Each relation overwrites the direction, so the result carries the direction of
                // the last relation. ParentEntity and TempLoc are never filled here.
                direction = relation.Direction;
            }
            return new RecordingLong { Recording = recording, ItemEntities = entities, Direction = direction };
        }

        /// <summary>The file of the recording's audio on this server.</summary>
        public static string GetFilePath(Access access, Guid id)
        {
            Recording recording = EntityDao<Recording>.Read(access, id);
            if (recording == null)
                throw new FileNotFoundException("No such recording: " + id);
            // Guid.Empty marks a recording without a depot file; for such a recording, Name is
            // returned as the path itself.
            return recording.BinaryFileId != Guid.Empty ? BinaryFileOps.GetPath(access, recording.BinaryFileId) : recording.Name;
        }
    }
}
