/*
 * Turns a finished voice capture file into a stored recording: it fills a recording record and an
 * outgoing item from the parameters, inserts both through the server's recording database while
 * relaying upload progress, then reads the stored record back and returns it with the item. The
 * database handle is kept in a field so cancelling can stop the upload.
 */
using System;
using System.IO;

using log4net;

using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Recording;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Global;

namespace PELDEBEX.Client.Recording
{
  public class Worker : AsyncWorker<StoreParam, ReturnParam>
  {
    private static readonly IClientImpl m_server = ServerProvider.Server;
    private IRecordingDB m_storeDB = null;

    protected override ReturnParam _Run(StoreParam param)
    {
      RecordingLong vLongResult = new RecordingLong();
      vLongResult.Recording = new PELDEBEX.ServerCluster.Recording.Recording();
      vLongResult.Recording.TypeEnum = PELDEBEX.ServerCluster.Recording.RecordingType.Voice;
      vLongResult.Recording.StartTime = param.TimeStarted;
      vLongResult.Recording.EndTime = param.TimeStopped;

      TimeSpan vDuration = param.TimeStopped.Subtract(param.TimeStarted);
      // Truncates toward zero, so 90.7 seconds is stored as 90.
      vLongResult.Recording.Duration = (int)vDuration.TotalSeconds;

      FileInfo vInfo = new FileInfo(param.FilePath);
      // Reads the file's length now, so the file must exist at this point.
      vLongResult.Recording.Size = vInfo.Length;
      vLongResult.Recording.Name = param.Filename;
      vLongResult.ItemEntities = param.Entities;
      vLongResult.ParentEntity = param.ParentEntity;
      vLongResult.TempLoc = param.FilePath;

      ItemNew vItem = new ItemNew();
      vItem.Direction = ItemDirection.Outgoing;
      vItem.ItemId = Guid.Empty;
      // Known only when at least one entity is attached.
      vItem.IsKnown = (param.Entities != null && param.Entities.Count > 0);
      vItem.ItemType = ItemType.Recording;
      vItem.IsRead = false;
      vItem.UserId = Global.Global.LoginUserId;

      // Insert
      m_storeDB = m_server.RecordingDB;
      m_storeDB.OnProgress += new ProgressEventDlg(m_storeDB_OnProgress);
      try
      {
        vItem.ItemId = vLongResult.Recording.Id = m_storeDB.Insert(vLongResult, vItem);
      }
      finally
      {
        // Detaching in finally keeps the handler off the shared server object even when Insert
        // throws.
        m_storeDB.OnProgress -= new ProgressEventDlg(m_storeDB_OnProgress);
      }

      // Read again
      vLongResult = m_storeDB.Read(vLongResult.Recording.Id);

      return new ReturnParam(vLongResult, vItem);
    }

    private void m_storeDB_OnProgress(object sender, FileTransferEventArgs args)
    {
      base.OnWorkerProgress(args.BytesTransferred,args.BytesTotal,args.Message);
    }

    protected override void _Cancel()
    {
      // Null until a run has fetched the database, so cancelling earlier does nothing.
      if (m_storeDB != null)
        m_storeDB.CancelFileUpload();
    }
  }
}
