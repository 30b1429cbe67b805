using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace PELDEBEX.ServerCluster.AudioVisual
{
    /// <summary>One request to the PBX's GPII interface: GET BaseUrl/&lt;type&gt;?name=value..., answered in XML.</summary>
    public class GPIIRequest
    {
        /// <summary>http://host:port/prefix of the PBX, set when the GPII client starts.</summary>
        internal static string BaseUrl;

        private readonly string m_url;

        private GPIIRequest(GPIIRequestType type, params string[] namesAndValues)
        {
            var url = new StringBuilder(BaseUrl).Append('/').Append(type);
            char separator = '?';
            for (int i = 0; i < namesAndValues.Length; i += 2)
                if (namesAndValues[i + 1] != null)
                {
                    url.Append(separator).Append(namesAndValues[i]).Append('=').Append(Uri.EscapeDataString(namesAndValues[i + 1]));
                    separator = '&';
                }
            m_url = url.ToString();
        }

        public static GPIIRequest CreateListRecordingsRequest(string exten, string limit, string startId, string startTime, string endTime, string order)
        {
            return new GPIIRequest(GPIIRequestType.ListRecordings, "exten", exten, "limit", limit, "start_id", startId, "start_time", startTime, "end_time", endTime, "order", order);
        }

        public static GPIIRequest CreateListVoicemailsRequest(string mailbox, string limit, string startId, string startTime, string endTime, string order)
        {
            return new GPIIRequest(GPIIRequestType.ListVoicemails, "mailbox", mailbox, "limit", limit, "start_id", startId, "start_time", startTime, "end_time", endTime, "order", order);
        }

        public static GPIIRequest CreateFetchRecordingRequest(string id, string format, string offset, string length)
        {
            return new GPIIRequest(GPIIRequestType.FetchRecording, "id", id, "format", format, "offset", offset, "length", length);
        }

        public static GPIIRequest CreateFetchVoicemailRequest(string id, string format, string offset, string length)
        {
            return new GPIIRequest(GPIIRequestType.FetchVoicemail, "id", id, "format", format, "offset", offset, "length", length);
        }

        public GPIIResponse<T> GetResponse<T>()
        {
            using (var web = new WebClient())
            using (var reader = new StringReader(web.DownloadString(m_url)))
                return (GPIIResponse<T>)new XmlSerializer(typeof(GPIIResponse<T>)).Deserialize(reader);
        }
    }

    [XmlRoot("GPIIResponse")]
    public class GPIIResponse<T>
    {
        [XmlArrayItem("Item")]
        public List<T> Response = new List<T>();
    }

    /// <summary>A recording or voicemail as the PBX lists it; Timestamp in Unix seconds, Size in bytes.</summary>
    public abstract class VoiceDataInfo
    {
        public string Id, Timestamp, Size, FileExt, Duration, Source, Destination;

        protected abstract bool IsVoicemail { get; }

        public PhoneRecord ConvertToCallRecord()
        {
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToInt64(Timestamp));
            return new PhoneRecord { PhoneId = Id, SourceNumber = Source, DestinationNumber = Destination, StartTime = start, Duration = Convert.ToInt32(Duration ?? "0"), IsVoicemail = IsVoicemail };
        }
    }

    public class Recording : VoiceDataInfo { protected override bool IsVoicemail { get { return false; } } }

    public class Voicemail : VoiceDataInfo { protected override bool IsVoicemail { get { return true; } } }

    /// <summary>One Base64 chunk of a fetched file.</summary>
    public class VoiceData
    {
        public string Data;
    }

    /// <summary>A fetched call audio, as StorageManager imports it.</summary>
    public class PhoneRecord
    {
        public string PhoneId { get; set; }
        public string SourceNumber { get; set; }
        public string DestinationNumber { get; set; }
        public DateTime StartTime { get; set; }
        public int Duration { get; set; }
        public bool IsVoicemail { get; set; }
        public string AudioFilepath { get; set; }
    }
}
