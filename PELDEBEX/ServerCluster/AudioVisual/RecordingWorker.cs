/*
 * Runs one pass of recording import. It lists recordings after the stored cursor m_lastId,
 * downloads each through the base FetchFile into RecDirPath, and imports a call record that points
 * at the saved file. It then persists the cursor. Because m_lastId moves forward per item, a
 * recording whose download or import fails is counted but not retried on later passes.
 */
using System;
using System.Linq;
using log4net;
using System.IO;

namespace PELDEBEX.ServerCluster.AudioVisual
{
    internal class RecordingWorker : VoiceDataWorker
    {
        public RecordingWorker(GPIIClient client)
            : base(client)
        {
            m_workerThread.Name = "RecordingWorker";
        }

        protected override void _Process()
        {
            int successCount = 0;
            int failedCount = 0;

            // Asks for m_limit + 1 entries, which is 11 with the base default of 10, starting from
            // m_lastId. An entry equal to m_lastId is skipped below, so the extra slot keeps up to
            // m_limit new items.
            m_request = GPIIRequest.CreateListRecordingsRequest(null, (m_limit + 1).ToString(), m_lastId, null, null, null);
            GPIIResponse<Recording> resp;
            try
            {
                resp = m_request.GetResponse<Recording>();
            }
            catch (Exception ex)
            {
                // Returning here leaves the saved cursor unchanged, so the next pass asks for the
                // same range again.
                m_client.Logger.ErrorFormat("Get response failed: {0}", ex.Message);
                return;
            }
            foreach (Recording info in resp.Response)
            {
                // This is the entry already handled at the end of the previous pass.
                if (info.Id == m_lastId)
                    continue;

                // The cursor advances before the fetch, so failures below do not hold it back.
                m_lastId = info.Id;

                // Null means any error during download. A partial file may remain on disk.
                string recfp = FetchFile(GPIIRequestType.FetchRecording, info);
                if (recfp == null)
                {
                    failedCount++;
                    continue;
                }

                // Here we got the recording, import it to DB
                PhoneRecord rec = info.ConvertToCallRecord();
                rec.AudioFilepath = recfp;
                if (m_client.StorageManager.ImportCallRecord(rec))
                {
                    successCount++;
                    m_client.Logger.DebugFormat("Rec CallRecord[CallId = {0}, SourceNumber = {1}, DestinationNumber = {2}] imported!",
                        rec.PhoneId, rec.SourceNumber, rec.DestinationNumber);
                }
                else
                {
                    m_client.Logger.ErrorFormat("Importing Rec CallRecord[CallId = {0}, SourceNumber = {1}, DestinationNumber = {2}] failed!",
                        rec.PhoneId, rec.SourceNumber, rec.DestinationNumber);
                    failedCount++;
                }
            }

            // Saved even when every item failed. With an empty list it rewrites the unchanged
            // value.
            m_client.StorageManager.SetGPIIClientLogLastRecId(m_lastId);

            // The received count includes a skipped duplicate, so it can exceed processed plus
            // failed by one.
            m_client.Logger.InfoFormat("Got {0} Rec info, processed {1}, failed {2}",
                resp.Response.Count, successCount, failedCount);
        }

        protected override string GetLastId()
        {
            return m_client.StorageManager.GetGPIIClientLogLastRecId();
        }

        protected override string GetFilePath(VoiceDataInfo rec)
        {
            // With RecDirPath "recs", Id "42", Timestamp "12345" and FileExt ".wav", this gives
            // "recs/rec-42-12345.wav" on a '/' system. A Timestamp that is not an integer throws
            // here, outside FetchFile's try.
            return string.Format("{0}{1}rec-{2}-{3}{4}",
                m_client.RecDirPath,
                Path.DirectorySeparatorChar,
                rec.Id,
                Convert.ToInt32(rec.Timestamp),
                rec.FileExt);
        }
    }
}
