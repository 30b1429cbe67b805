/*
 * Runs a fax preview in the background. _Run adds up the attachment sizes and asks the server to
 * build a preview, then checks once a second until a completion flag is set. It returns the
 * downloaded TIFF path or throws. PreviewUpdateStatus receives status records for the matching
 * message id. On success it starts a background thread that downloads the preview file; error
 * statuses or _Cancel end the wait without setting a path. Upload and download progress are passed
 * on through OnWorkerProgress, and the completion flag is shared across threads under a timed
 * lock.
 */
using System;
using System.IO;

using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Access.Proxy;

using log4net;
using System.Threading;
using System.Reflection;

namespace PELDEBEX.Client.Fax.Detail
{
	internal class PreviewWorker : AsyncWorker<FaxSendRequest, String>
	{
		#region Private Field

		private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static IClientImpl m_server = ServerProvider.Server;

		private long m_previewCurrent = 0;
		private long m_previewTotal = 0;
		private String m_previewMessageId;
		private IFaxDB m_previewFaxDB;
		private String m_tiffPath;

		private String m_downloadFaxPath;

		private readonly object m_ifCompletedLock = new object();
		private bool m_ifCompleted = false;
		/// <summary>
		/// _Run's waiting loop reads this flag, while the download thread, status updates and
		/// _Cancel set it, so every access goes through the lock.
		/// </summary>
		protected bool IfCompleted
		{
			get
			{
				using (TimedLock.Lock(m_ifCompletedLock))
				{
					return m_ifCompleted;
				}
			}
			private set
			{
				using (TimedLock.Lock(m_ifCompletedLock))
				{
					m_ifCompleted = value;
				}
			}
		}

		#endregion

		#region Protected

		protected override String _Run(FaxSendRequest param)
		{
			//設定資料區
			previewReset();
			m_previewFaxDB = m_server.FaxDB;

			m_previewFaxDB.OnProgress += new ProgressEventDlg(preview_OnProgress);

			for (int i = 0; i < param.AttachBinaryPaths.Length; i++)
			{
				// The total upload size is the sum of the attachment file lengths in bytes, and it
				// is the denominator for upload progress.
				m_previewTotal += new FileInfo(param.AttachBinaryPaths[i]).Length;
			}

			try
			{
				m_previewMessageId = m_previewFaxDB.PreviewFax(param);
			}
			finally
			{
				m_previewFaxDB.OnProgress -= new ProgressEventDlg(preview_OnProgress);
			}

			// This loop ends only when the download thread, an error status in
			// PreviewUpdateStatus, or _Cancel sets the flag.
			while (!IfCompleted)
			{
				Thread.Sleep(1000);
			}

			// The error and cancel paths do not assign m_tiffPath here, so the run only succeeds
			// when it names a valid file.
			if (Disk.IsValidFile(m_tiffPath))
				return m_tiffPath;
			else
				throw new ApplicationException("Failed to preview fax!");
		}

		private void preview_OnProgress(object sender, FileTransferEventArgs args)
		{
			// Finished files add their full size to the running count, and a file in progress adds
			// its transferred bytes. For example, 300 bytes done plus 50 of the next file reports
			// 350 of the total.
			if (args.IsCompleted)
				m_previewCurrent += args.BytesTotal;

			OnWorkerProgress(args.IsCompleted ? m_previewCurrent : m_previewCurrent + args.BytesTransferred, m_previewTotal, args.Message);
		}

		public void PreviewUpdateStatus(FaxClientRecord faxClientRecord)
		{
			// Records for other messages are ignored.
			if (faxClientRecord.MessageId != m_previewMessageId) return;//確認訊息是否一致

			if (faxClientRecord.PreviewStatus == FaxStatus.PreviewSuccess)//預覽成功
			{
				downloadFax(faxClientRecord.PreviewPath);
			}
			else if (faxClientRecord.PreviewStatus == FaxStatus.PreviewError
				|| faxClientRecord.PreviewStatus == FaxStatus.WriteFaxRecordTableError
				|| faxClientRecord.PreviewStatus == FaxStatus.ConvertPDFToTiffFileError
				|| faxClientRecord.PreviewStatus == FaxStatus.SourceFilesNotFound)
			{
				previewReset();
				IfCompleted = true;
			}
			else
			{
				// Any other status is treated as intermediate, so progress is shown as full with
				// the localized status text.
				OnWorkerProgress(m_previewTotal, m_previewTotal, LanguageService.GetString(Format.getDescription(faxClientRecord.PreviewStatus)));
			}
		}

		private void downloadFax(string path)
		{
			m_downloadFaxPath = path;

			// The download runs on its own background thread so that the caller of
			// PreviewUpdateStatus is not blocked.
			Thread thread = new Thread(new ThreadStart(downloadFax));
			thread.Name = "FaxWorker Download Fax";
			thread.IsBackground = true;
			thread.Start();
		}

		private void downloadFax()
		{
			//設定資料區
			IFaxDB faxDB = m_server.FaxDB;
			try
			{
				faxDB.OnProgress += new ProgressEventDlg(downloadFax_OnProgress);

				String tiffPath = faxDB.DownloadFax(m_downloadFaxPath);

				previewReset();
				m_tiffPath = tiffPath;

				IfCompleted = true;
			}
			catch (Exception ex)
			{
				m_logger.Error("Failed to download fax.", ex);
				previewReset();
				IfCompleted = true;
			}
			finally
			{				
				faxDB.OnProgress -= new ProgressEventDlg(downloadFax_OnProgress);
			}
		}

		private void downloadFax_OnProgress(object sender, FileTransferEventArgs args)//下載Fax回傳狀態
		{
			if (args.IsCompleted)
				m_previewCurrent += args.BytesTotal;

			// Download progress is reported against this file's own byte total, not the preview
			// total.
			OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
		}

		protected override void _Cancel()
		{
			if (m_previewFaxDB != null)
				m_previewFaxDB.CancelFileUpload();

			previewReset();
			IfCompleted = true;
		}

		#endregion

		#region Private

		private void previewReset()
		{
			m_previewCurrent = 0;
			m_previewTotal = 0;
			m_previewFaxDB = null;
			m_previewMessageId = null;
		}

		#endregion
	}
}
