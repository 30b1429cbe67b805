/*
 * Names the request kinds sent to the server. Values count up from Ping at zero, so FetchVoicemail
 * is eight.
 */
using System.Web;
using System.Xml.Serialization;
using log4net;
using PELDEBEX.ServerCluster.AudioVisual;

namespace PELDEBEX.ServerCluster.AudioVisual
{
    public enum GPIIRequestType
    {
        Ping = 0,
        ExtenState,
        ListExtens,
        ListChannels,
        ListCDRs,
        ListRecordings,
        ListVoicemails,
        FetchRecording,
        FetchVoicemail,
    }
}
