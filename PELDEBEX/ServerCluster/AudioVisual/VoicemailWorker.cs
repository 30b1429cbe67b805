/*
 * Imports voicemails in one pass. It lists voicemails after m_lastId, fetches each audio file into
 * VmDirPath through FetchFile, and stores a call record linked to that file. It then persists the
 * voicemail cursor. The cursor moves per item before its download, so failed voicemails are
 * skipped for good.
 */
using System;
using System.Linq;
using log4net;
using System.IO;

namespace PELDEBEX.ServerCluster.AudioVisual
{
    internal class VoicemailWorker : VoiceDataWorker
    {
        public VoicemailWorker(GPIIClient client)
            : base(client)
        {
            m_workerThread.Name = "VoicemailWorker";
        }

        protected override void _Process()
        {
            int successCount = 0;
            int failedCount = 0;

            // Requests m_limit + 1 entries (11 by default), since an entry matching m_lastId is
            // dropped in the loop.
            m_request = GPIIRequest.CreateListVoicemailsRequest(null, (m_limit + 1).ToString(), m_lastId, null, null, null);
            GPIIResponse<Voicemail> resp;
            try
            {
                resp = m_request.GetResponse<Voicemail>();
            }
            catch (Exception ex)
            {
                m_client.Logger.ErrorFormat("Get response failed: {0}", ex.Message);
                // No cursor is saved, so the next pass repeats this request.
                return;
            }
            foreach (Voicemail info in resp.Response)
            {
                // Already imported in the prior pass.
                if (info.Id == m_lastId)
                    continue;

                m_lastId = info.Id;

                // Null signals a download error.
                string vmfp = FetchFile(GPIIRequestType.FetchVoicemail, info);
                if (vmfp == null)
                {
                    failedCount++;
                    continue;
                }

                // Here we got the voicemail, import it to DB
                PhoneRecord rec = info.ConvertToCallRecord();
                rec.AudioFilepath = vmfp;
                if (m_client.StorageManager.ImportCallRecord(rec))
                {
                    successCount++;
                    m_client.Logger.DebugFormat("VM CallRecord[CallId = {0}, SourceNumber = {1}, DestinationNumber = {2}] imported!",
                        rec.PhoneId, rec.SourceNumber, rec.DestinationNumber);
                }
                else
                {
                    m_client.Logger.ErrorFormat("Importing VM CallRecord[CallId = {0}, SourceNumber = {1}, DestinationNumber = {2}] failed!",
                        rec.PhoneId, rec.SourceNumber, rec.DestinationNumber);
                    failedCount++;
                }
            }

            // Written even if nothing succeeded or the list was empty.
            m_client.StorageManager.SetGPIIClientLogLastVmId(m_lastId);

            // The count can include the skipped duplicate entry.
            m_client.Logger.InfoFormat("Got {0} VM info, processed {1}, failed {2}",
                resp.Response.Count, successCount, failedCount);
        }

        protected override string GetLastId()
        {
            return m_client.StorageManager.GetGPIIClientLogLastVmId();
        }

        protected override string GetFilePath(VoiceDataInfo vm)
        {
            // Id "7", Timestamp "300" and FileExt ".mp3" give "<VmDirPath>/vm-7-300.mp3". A
            // non-integer Timestamp throws before FetchFile's try block.
            return string.Format("{0}{1}vm-{2}-{3}{4}",
                m_client.VmDirPath,
                Path.DirectorySeparatorChar,
                vm.Id,
                Convert.ToInt32(vm.Timestamp),
                vm.FileExt);
        }
    }
}
