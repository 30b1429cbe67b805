using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FaxLine;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Fax
{
    /// <summary>
    /// The fax server over the fax line: a send request becomes one job (kept in FaxJobList until it
    /// completes) and one Fax row per recipient, related to the recipient's entity and new for the
    /// sender; the line's status reports are written to the rows and handed on through StatusChanged.
    /// </summary>
    public class FaxServer : IFaxServer, IFaxCoverPage
    {
        private static readonly FaxServer instance = new FaxServer();

        private FaxServer()
        {
            FaxLineDevice.Instance.StatusChanged += OnLineStatus;
        }

        public static FaxServer Instance { get { return instance; } }

        /// <summary>A fax's new state with the sender's new-item row.</summary>
        public event Action<FaxClientRecord> StatusChanged;

        public string getFaxServerCoverPageDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(FaxLineDevice.Instance.Folder, "CoverPages")).FullName;
        }

        public string PreviewFax(FaxSendRequest outgoingFax)
        {
            return FaxLineDevice.Instance.Preview(FilesOf(outgoingFax), CoverOf(outgoingFax, outgoingFax.Recipients.FirstOrDefault()));
        }

        public IList<Fax> SendFax(FaxSendRequest outgoingFax)
        {
            List<Fax> faxes = new List<Fax>();
            using (Access access = Access.NewAccess())
                foreach (FaxRecipient recipient in outgoingFax.Recipients)
                {
                    Fax fax = new Fax
                    {
                        Direction = ItemDirection.Outgoing, Subject = outgoingFax.Subject, From = outgoingFax.SenderName ?? outgoingFax.FaxNumber,
                        To = recipient.PhoneNumber, FaxDate = DateTime.UtcNow, Status = FaxStatus.Submitting
                    };
                    FaxOps.Insert(access, fax);
                    if (recipient.ItemRelation != null)
                        EntityDao<ItemRelation>.Insert(access, new ItemRelation(recipient.ItemRelation.LeftType, recipient.ItemRelation.LeftId, ItemType.Fax, fax.Id, ItemDirection.Outgoing));
                    EntityDao<ItemNew>.Insert(access, new ItemNew(outgoingFax.UserId, ItemType.Fax, fax.Id, ItemDirection.Outgoing, recipient.ItemRelation != null, true));
                    faxes.Add(fax);
                    fax.JobId = FaxLineDevice.Instance.Submit(recipient.PhoneNumber, FilesOf(outgoingFax), CoverOf(outgoingFax, recipient)).JobId;
                    FaxOps.Update(access, fax);
                    FaxJobList.instanceOf().addFaxJob(fax.JobId, ItemDirection.Outgoing, FaxRequestType.Send, fax);
                    FaxLineDevice.Instance.Start(fax.JobId);
                }
            return faxes.Select(f => { using (Access access = Access.NewAccess()) return FaxOps.Read(access, f.Id); }).ToList();
        }

        /// <summary>The job's own files: the server's cover page file (when the request names one) and the attachments.</summary>
        private string[] FilesOf(FaxSendRequest request)
        {
            IEnumerable<string> files = request.AttachBinaryPaths ?? new string[0];
            FaxCoverPage cover = GetCoverPageList().FirstOrDefault(c => c.Name == request.CoverPage);
            return (cover == null ? files : new[] { cover.Path }.Concat(files)).ToArray();
        }

        /// <summary>The line's own cover page that the request names (when no server cover page file has that name), filled for the recipient.</summary>
        private FaxLineCoverPage CoverOf(FaxSendRequest request, FaxRecipient recipient)
        {
            if (string.IsNullOrEmpty(request.CoverPage) || GetCoverPageList().Any(c => c.Name == request.CoverPage))
                return null;
            return new FaxLineCoverPage
            {
                Name = request.CoverPage, From = (request.SenderName + " " + request.FaxNumber).Trim(), Subject = request.Subject, Note = request.Note,
                To = recipient == null ? null : (recipient.Name + " " + recipient.PhoneNumber).Trim()
            };
        }

        /// <summary>Sends a job of the job list again.</summary>
        public void RestartFax(string jobId)
        {
            FaxJob job = FaxJobList.instanceOf().findFaxJob(jobId);
            if (job == null) throw new ArgumentException("No fax job " + jobId);
            FaxJobList.instanceOf().addFaxJob(jobId, job.Direction, FaxRequestType.Restart, null);
            FaxLineDevice.Instance.Start(jobId);
        }

        public IList<FaxCoverPage> GetCoverPageList()
        {
            return Directory.GetFiles(getFaxServerCoverPageDirectory())
                .Select(f => new FaxCoverPage { Name = Path.GetFileNameWithoutExtension(f), Path = f }).ToList();
        }

        /// <summary>Writes the line's report on a job of the job list to its fax and hands it on; a completed job leaves the list.</summary>
        private void OnLineStatus(FaxLineJob job)
        {
            FaxJob faxJob = FaxJobList.instanceOf().findFaxJob(job.JobId);
            if (faxJob == null) return;
            FaxClientRecord record = new FaxClientRecord();
            using (Access access = Access.NewAccess())
            {
                Fax fax = FaxOps.Read(access, faxJob.Fax.Id);
                fax.Status = job.Status == FaxLineStatus.Completed ? FaxStatus.Uploaded : FaxStatus.Submitted;
                fax.DetailedStatus = job.Status == FaxLineStatus.Aborted ? FaxJobComStatus.FAX_COM_ABORTED.ToString() : null;
                fax.IsComplete = job.Status == FaxLineStatus.Completed;
                fax.TempLoc = job.FaxFile;
                fax.Pages = job.Pages;
                FaxOps.Update(access, fax);
                record.Fax = faxJob.Fax = FaxOps.Read(access, fax.Id);
                record.ItemNew = FaxOps.ReadItemNew(access, fax.Id);
            }
            if (job.Status == FaxLineStatus.Completed)
                FaxJobList.instanceOf().removeFaxJob(job.JobId);
            StatusChanged?.Invoke(record);
        }
    }
}
