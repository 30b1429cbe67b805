/*
 * Downloads one audio item in base64 chunks for the recording and voicemail workers. It writes the
 * chunks at increasing offsets into a file whose path each subclass builds. It sets the list page
 * size those workers use.
 */
using System;
using log4net;
using System.IO;

namespace PELDEBEX.ServerCluster.AudioVisual
{
    internal abstract class VoiceDataWorker : GPIIClientWorker
    {
        protected abstract string GetFilePath(VoiceDataInfo info);
        protected VoiceDataWorker(GPIIClient client)
            : base(client)
        {
            // Page size read by the subclasses' list requests.
            m_limit = 10;
        }

        protected string FetchFile(GPIIRequestType type, VoiceDataInfo vdi)
        {
            string fp = GetFilePath(vdi);
            FileStream fs = null;
            // Byte offset for the next request, and the total written so far.
            int retSum = 0;
            try
            {
                // FileMode.Create truncates any existing file at this path.
                fs = new FileStream(fp, FileMode.Create);
                do
                {
                    switch (type)
                    {
                        case GPIIRequestType.FetchVoicemail:
                            // Each request starts at offset retSum. After a 4096-byte chunk the
                            // next request asks from "4096".
                            m_request = GPIIRequest.CreateFetchVoicemailRequest(vdi.Id, null, retSum.ToString(), null);
                            break;
                        case GPIIRequestType.FetchRecording:
                            m_request = GPIIRequest.CreateFetchRecordingRequest(vdi.Id, null, retSum.ToString(), null);
                            break;
                        default:
                            m_client.Logger.Error("Unknown GPIIRequestType");
                            return null;
                    }

                    GPIIResponse<VoiceData> resp = m_request.GetResponse<VoiceData>();
                    // Only the first element of each response is read.
                    VoiceData vd = resp.Response[0];
                    byte[] reteBinary = Convert.FromBase64String(vd.Data);
                    // An empty chunk ends the download early, even below Size. The path is still
                    // returned as a success.
                    if (reteBinary.Length == 0)
                        break;
                    fs.Write(reteBinary, 0, reteBinary.Length);
                    retSum += reteBinary.Length;
                } while (retSum < Convert.ToInt32(vdi.Size));
                m_client.Logger.DebugFormat("file[Id = {0}, path = {1}] received successfully!", vdi.Id, fp);
            }
            catch (Exception ex)
            {
                m_client.Logger.ErrorFormat("Receiving file[Id = {0}] failed: {1}", vdi.Id, ex.Message);
                // Any network, decode or write error returns null. The partly written file is left
                // in place.
                return null;
            }
            finally
            {
                // Runs on every exit, including the unknown-type return inside the loop.
                if (fs != null)
                    fs.Close();
            }

            return fp;
        }
    }
}
