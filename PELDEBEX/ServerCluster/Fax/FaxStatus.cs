using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Fax
{
    /// <summary>
    /// Fax状态
    /// </summary>
    public enum FaxStatus
    {
        /// <summary>
        /// 已插入MSMQ
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.InMSMQ")]
        InMSMQ = 0,

        /// <summary>
        /// 正在下载Tiff档
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Downloading")]
        Downloading = 1,


        /// <summary>
        /// 下载Tiff档失败
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.DownloadFailed")]
        DownloadFailed = 2,

        /// <summary>
        /// Tiff档转换中
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Converting")]
        Converting = 3,


        /// <summary>
        /// FaxDoc档转换失败
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.ConvertFailed")]
        ConvertFailed = 4,



        /// <summary>
        /// 已转换
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Converted")]
        Converted = 5,

        /// <summary>
        /// 正在提交传真
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Submitting")]
        Submitting = 6,

        /// <summary>
        /// 不合法的FaxDoc档
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.FaxDocFailed")]
        FaxDocFailed = 7,


        /// <summary>
        /// 已提交传真任务
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Submitted")]
        Submitted = 8,


        /// <summary>
        /// 提交传真错误
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.SubmitFailed")]
        SubmitFailed = 9,

        /// <summary>
        /// 任务失败
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.SendFailed")]
        SendFailed = 10,

        /// <summary>
        /// 正在上传
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Uploading")]
        Uploading = 11,

        /// <summary>
        /// 上传失败
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.UploadFailed")]
        UploadFailed = 12,

        /// <summary>
        /// 上传完毕
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Uploaded")]
        Uploaded = 13,

        /// <summary>
        /// 正在重发
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Restarting")]
        Restarting = 14,

        /// <summary>
        /// 重发失败
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.RestartFailed")]
        RestartFailed = 15,

        /// <summary>
        /// 重发完毕
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Restarted")]
        Restarted = 16,

        /// <summary>
        /// 正在接收
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Receiving")]
        Receiving = 17,

        /// <summary>
        /// 接收失败
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.ReceiveFailed")]
        ReceiveFailed = 18,

        /// <summary>
        /// 未知失败
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.UnknownFailed")]
        UnknownFailed = 19,

        /// <summary>
        /// Done: the client's name for Uploaded.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Uploaded")]
        Done = Uploaded,

        /// <summary>
        /// Sent: the client's name for Uploaded.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Uploaded")]
        FAXSTAT_SUCCESS = Uploaded,

        /// <summary>
        /// Going out: the client's name for Submitted.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Submitted")]
        Going = Submitted,

        /// <summary>
        /// Waiting: the client's name for InMSMQ.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.InMSMQ")]
        Pending = InMSMQ,

        /// <summary>
        /// The client's name for Submitted, the state in which the fax server leaves an outgoing fax
        /// whose job the line aborted (to be restarted).
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.Submitted")]
        Incoming = Submitted,

        /// <summary>
        /// The preview was made.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.PreviewSuccess")]
        PreviewSuccess = 20,

        /// <summary>
        /// The preview could not be made.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.PreviewError")]
        PreviewError = 21,

        /// <summary>
        /// The fax record could not be written.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.WriteFaxRecordTableError")]
        WriteFaxRecordTableError = 22,

        /// <summary>
        /// A PDF file could not be turned into TIFF.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.ConvertPDFToTiffFileError")]
        ConvertPDFToTiffFileError = 23,

        /// <summary>
        /// The files to send were not found.
        /// </summary>
        [System.ComponentModel.Description("Enum.FaxStatus.SourceFilesNotFound")]
        SourceFilesNotFound = 24
    }

    /// <summary>
    /// Values rise with urgency, so code that compares priorities numerically treats High as
    /// greater than Low.
    /// </summary>
    public enum FaxPriority 
    {
        /// <summary>
        /// Zero is the default of the enum, so a job whose priority is never set counts as Low, not
        /// Normal.
        /// </summary>
        Low = 0,
        Normal = 1,
        High = 2
    }

    /// <summary>
    /// Values are single bits (1, 2, 8, 16 and so on up to 2048) and there is no 4, so they can be
    /// tested as flags; a new member must take an unused power of two, and none means zero.
    /// </summary>
    public enum FaxJobComStatus
    {
        /// <summary>
        /// Job is pending.
        /// </summary>
        fjsPENDING = 1,

        /// <summary>
        /// Job is in progress.
        /// For send operations, the service is dialing and transmitting the fax. 
        /// For receive operations, the service is answering and receiving the fax.
        /// </summary>
        fjsINPROGRESS = 2,

        /// <summary>
        /// Following job completion, Job failed. 
        /// To determine the specific reason for failure, query the ExtendedStatus property.
        /// This status applies to send and receive operations.
        /// </summary>
        fjsFAILED = 8,

        /// <summary>
        /// Job is paused. This status does not apply to the CreateJob2 method.
        /// This status only applies to send operations (use when fax is sent with Exchange Server CDO).
        /// </summary>
        fjsPAUSED = 16,

        /// <summary>
        /// No fax lines are available. This status does not apply to the CreateJob2 method.
        /// When a line is available, the server assigns the fjsPENDING status to the job.
        /// This status only applies to send operations.
        /// </summary>
        fjsNOLINE = 32,

        /// <summary>
        /// Job is not completed, but the service is retrying.
        /// This status only applies to send operations.
        /// </summary>
        fjsRETRYING = 64,

        /// <summary>
        /// Job failed, and the service cannot retry.
        /// This status only applies to send operations.
        /// </summary>
        fjsRETRIES_EXCEEDED = 128,

        /// <summary>
        /// Following successful job completion. Job completed. 
        /// This status can apply to send, receive, and routing operations.
        /// </summary>
        fjsCOMPLETED = 256,

        /// <summary>
        /// Message was explicitly deleted by the API. Not currently used.
        /// </summary>
        fjsCANCELED = 512,

        /// <summary>
        /// Only valid for Fax Queue Manager. Job is being canceled.
        /// </summary>
        fjsCANCELING = 1024,

        /// <summary>
        /// Job is being routed to its destination.
        /// </summary>
        fjsROUTING = 2048,

        /// <summary>
        /// Job was aborted: the client's name for fjsFAILED.
        /// </summary>
        FAX_COM_ABORTED = fjsFAILED
    }

    /// <summary>
    /// Unlike the job status, these values are plain sequential numbers and must not be combined as
    /// flags; fjesNONE at zero is the default when nothing is set.
    /// </summary>
    public enum FaxJobComExtendedStatus
    {
        fjesNONE = 0,
        fjesDISCONNECTED = 1,
        fjesINITIALIZING = 2,
        fjesDIALING = 3,
        fjesTRANSMITTING = 4,
        fjesANSWERED = 5,
        fjesRECEIVING = 6,
        fjesLINE_UNAVAILABLE = 7,
        fjesBUSY = 8,
        fjesNO_ANSWER = 9,
        fjesBAD_ADDRESS = 10,
        fjesNO_DIAL_TONE = 11,
        fjesFATAL_ERROR = 12,
        fjesCALL_DELAYED = 13,
        fjesCALL_BLACKLISTED = 14,
        fjesNOT_FAX_CALL = 15,
        fjesPARTIALLY_RECEIVED = 16,
        fjesHANDLED = 17,
        fjesCALL_COMPLETED = 18,
        fjesCALL_ABORTED = 19,
        /// <summary>
        /// This member sits far above the sequential range, at 0x01000000 (16777216), so it can be
        /// told apart from the numbered states; values above it should be read as proprietary codes
        /// rather than as missing members.
        /// </summary>
        fjesPROPRIETARY = 0x01000000
    }
}
