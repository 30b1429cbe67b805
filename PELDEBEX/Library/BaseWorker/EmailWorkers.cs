using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Library.FormLibrary;

namespace PELDEBEX.Library.BaseWorker
{
    /// <summary>
    /// Deletes the rows' e-mails as spam: the user's log loses them and every other e-mail from
    /// their senders; the rows of all those e-mails leave the list.
    /// </summary>
    public abstract class MarkSpamWorker<T> : ListWorker<IList<T>, T> where T : IItemArgs
    {
        protected override IList<T> _Run(IList<T> param)
        {
            HashSet<Guid> removed = new HashSet<Guid>(ServerProvider.Server.EmailDB.MarkSpam(Client.Global.Global.LoginUserId, param.Select(a => a.ItemId).ToList()));
            IList<T> rows = m_treeList.FindAllArgs().Where(a => removed.Contains(a.ItemId)).ToList();
            Handler.Remove(rows);
            return rows;
        }
    }

    /// <summary>Fetches the rows' messages and reads each aloud: the reading window shows its body and starts the reader.</summary>
    public abstract class TTSWorker<T> : DownloadWorker<T> where T : IItemArgs
    {
        protected override IList<T> _RunAfter(IList<T> param)
        {
            foreach (T args in param)
            {
                frmTextToSpeech form = new frmTextToSpeech();
                form.ReadingText = Chilkat.EmailLib.LoadEmlFromPath(args.BinaryFilePath).Body;
                form.PlayKeyCodes = Client.Config.TTS.instanceOf().PlayKeyCodes;
                form.StopKeyCodes = Client.Config.TTS.instanceOf().StopKeyCodes;
                form.Show(Client.Global.Global.FrmMain);
            }
            return param;
        }
    }
}
