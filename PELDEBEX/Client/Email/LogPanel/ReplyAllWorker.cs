/*
 * Extends the email download worker so that, after its items are downloaded, each one opens in a
 * reply-all editor. Before sending the editor actions, _RunAfter waits until the preview module's
 * last timestamp is at least 500 ms old. It then calls the base _RunAfter and returns its result.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Email.Editor.EventArgs;
using PELDEBEX.Client.Framework.Email.Preview.EventArgs;
using PELDEBEX.Library.BaseTreeList;

namespace PELDEBEX.Client.Email.LogPanel
{
    public class ReplyAllWorker : DownloadWorker
    {
        public ReplyAllWorker( ctrlBaseTreeList<NewEmailEventArgs> treeList ) : base( treeList ) { }

        protected override IList<NewEmailEventArgs> _RunAfter( IList<NewEmailEventArgs> param )
        {
            GetLastTimestampEventArgs lastTimestamp;
            // Sleeps 250 ms at a time while the preview timestamp is under 500 ms old, so a
            // timestamp 100 ms ago means about two more polls.
            while (true)
            {
                lastTimestamp = (GetLastTimestampEventArgs)Actions.PerformAction( "Email.Preview.Modules.ctrlEmailPreview", "EmailLogPreview", "Email.Preview.SupportedKeys.GetLastTimestamp", this, null );
                if (DateTime.UtcNow - lastTimestamp.LastTimestamp < TimeSpan.FromMilliseconds( 500 ))
                    System.Threading.Thread.Sleep( 250 );
                else
                    break;
            }
            foreach ( var arg in param )
            {
                // Uses the BinaryFilePath that DownloadWorker set on each arg.
                var args = new ViewEmailEventArgs( arg.ItemId, arg.Email.MessageId, arg.BinaryFilePath );
                Actions.PerformAction( "Email.Editor.Modules.EmailEditor", "Email.Editor.SupportedKeys.ReplyAllEmail", this, args );
            }
            return base._RunAfter( param );
        }
    }
}
