/*
 * Opens the chosen email log items in the editor after the inherited download step. Before sending
 * any view request, _RunAfter asks the email preview module for its last timestamp and keeps
 * waiting while that timestamp is under 500 ms old. It then sends one ViewEmail action per item
 * and returns whatever the inherited _RunAfter gives back.
 */
using System;
using System.Collections.Generic;

using PELDEBEX.ServerCluster.Email;
using PELDEBEX.Library.ClientLibrary;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Email.Editor.EventArgs;
using PELDEBEX.Client.Framework.Email.Preview.EventArgs;
using System.Threading;

namespace PELDEBEX.Client.Email.LogPanel
{
    public class OpenWorker : DownloadWorker
    {
        public OpenWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList) : base(treeList) { }

        protected override IList<NewEmailEventArgs> _RunAfter(IList<NewEmailEventArgs> param)
        {
            const string TSPATH = "Email.Preview.Modules.ctrlEmailPreview";
            const string TOKEN = "EmailLogPreview";
            const string TSKEY = "Email.Preview.SupportedKeys.GetLastTimestamp";
            while (true)
            {
                GetLastTimestampEventArgs gltEventArgs = (GetLastTimestampEventArgs)Actions.PerformAction(
                    TSPATH, TOKEN, TSKEY, this, null);

                // A null reply ends the wait at once.
                if (gltEventArgs != null)
                {
                    // the ts was really recently set... wait a little
                    try
                    {
                        // Example: a timestamp set 200 ms ago causes a 250 ms sleep and a new
                        // query. If the timestamp is unchanged, it is now about 450 ms old, so the
                        // worker sleeps again, and at about 700 ms the loop ends.
                        if (DateTime.UtcNow - gltEventArgs.LastTimestamp < TimeSpan.FromMilliseconds(500))
                            Thread.Sleep(250);
                        else break;
                    }
                    catch { }
                }
                else break;
            }

            foreach (NewEmailEventArgs args in param)
            {
                ViewEmailEventArgs viewEventArg = new ViewEmailEventArgs(
                    args.ItemId, args.Email.MessageId, args.BinaryFilePath);

                Actions.PerformAction(
                    "Email.Editor.Modules.EmailEditor",
                    "Email.Editor.SupportedKeys.ViewEmail", this,
                    viewEventArg);
            }
            return base._RunAfter(param);
        }
    }
}
