/*
 * Payloads for recordings: NewRecordingEventArgs describes a stored recording with its direction,
 * known and read state and timestamp, and LoadRecordingEventArgs passes the path of an audio file
 * to play.
 */
using System;
using PELDEBEX.ServerCluster.Common;
using RecordingItem = PELDEBEX.ServerCluster.Recording.Recording;

namespace PELDEBEX.Client.Framework.Recording.Action.EventArgs
{
    /// <summary>A recording was stored (Recording.Action.EventKeys.NewRecording).</summary>
    public partial class NewRecordingEventArgs : System.EventArgs
    {
        public NewRecordingEventArgs(RecordingItem recording, ItemDirection direction, bool isKnown, bool isRead, DateTime timestamp)
        {
            Recording = recording;
            ItemDirection = direction;
            IsKnown = isKnown;
            IsRead = isRead;
            Timestamp = timestamp;
        }

        /// <summary>
        /// RecordingItem is an alias for ServerCluster.Recording.Recording, because inside this
        /// Recording namespace the bare name would refer to the namespace.
        /// </summary>
        public RecordingItem Recording { get; private set; }
        public ItemDirection ItemDirection { get; private set; }
        public bool IsKnown { get; private set; }
        public bool IsRead { get; private set; }
        public DateTime Timestamp { get; private set; }
        /// <summary>
        /// Unlike the read-only state above, ItemNew and BinaryFilePath can be filled in after
        /// construction.
        /// </summary>
        public ItemNew ItemNew { get; set; }
        /// <summary>The local file of the recording's audio.</summary>
        public string BinaryFilePath { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Recording.Viewer.EventArgs
{
    /// <summary>Plays the audio file (Recording.Viewer.SupportedKeys.Load).</summary>
    public class LoadRecordingEventArgs : System.EventArgs
    {
        public LoadRecordingEventArgs(string path) { Path = path; }

        public string Path { get; private set; }
    }
}
