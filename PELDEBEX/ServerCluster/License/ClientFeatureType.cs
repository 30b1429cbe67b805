/*
 * Names the client features that a licence can turn on; the values are numbered from zero in
 * declaration order, so inserting a name shifts the numbers of those after it.
 */
namespace PELDEBEX.ServerCluster.License
{
    /// <summary>The client features that a licence turns on.</summary>
    public enum ClientFeatureType
    {
        CannedComment,
        Comment,
        Comments,
        CreateAppointment,
        CreateBulkEmail,
        CreateCall,
        CreateDocument,
        CreateEmail,
        CreateFax,
        CreateLetter,
        CreateNote,
        CreateOutgoingCall,
        CreateVoicemail,
        FaxComment,
        Line,
        Map,
        ShareToProject,
        ViewSummary
    }
}
