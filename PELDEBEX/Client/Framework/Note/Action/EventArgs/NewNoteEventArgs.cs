using System;

namespace PELDEBEX.Client.Framework.Note.Action.EventArgs
{
    /// <summary>A note with the local copy of its body (an MHT file).</summary>
    [Serializable]
    public class NewNoteEventArgs : System.EventArgs
    {
        public NewNoteEventArgs(ServerCluster.Note.Note note, string binaryFilePath)
        {
            Note = note;
            BinaryFilePath = binaryFilePath;
        }

        public ServerCluster.Note.Note Note { get; set; }
        public string BinaryFilePath { get; set; }
    }
}
