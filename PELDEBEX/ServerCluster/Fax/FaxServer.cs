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
    /// A fax that the line receives becomes an incoming Fax row, related to the caller's entities and
    /// new for each user with a fax profile, and is handed on, one report per user.
    /// </summary>
    public class FaxServer : IFaxServer, IFaxCoverPage
    {
        private static readonly FaxServer instance = new FaxServer();

        private FaxServer()
        {
            FaxLineDevice.Instance.StatusChanged += OnLineStatus;
            FaxLineDevice.Instance.Received += OnLineReceived;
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

        /// <summary>Sends a job of the job list again; a job that the list lost (kept by the line from before a restart) goes back into it first.</summary>
        public void RestartFax(string jobId)
        {
            FaxJob job = FaxJobList.instanceOf().findFaxJob(jobId);
            if (job == null && FaxLineDevice.Instance.GetJob(jobId) != null)
            {
                Parameters parameters = new Parameters();
                parameters.Add("@jobId", jobId);
                Fax fax;
                using (Access access = Access.NewAccess())
                    fax = FaxOps.LoadAll(access, "SELECT * FROM Fax WHERE CVjobId=@jobId", parameters).FirstOrDefault();
                if (fax != null)
                    job = FaxJobList.instanceOf().addFaxJob(jobId, fax.Direction, FaxRequestType.Send, fax);
            }
            if (job == null) throw new ArgumentException("No fax job " + jobId);
            FaxJobList.instanceOf().addFaxJob(jobId, job.Direction, FaxRequestType.Restart, null);
            FaxLineDevice.Instance.Start(jobId);
        }

        public IList<FaxCoverPage> GetCoverPageList()
        {
            return Directory.GetFiles(getFaxServerCoverPageDirectory())
                .Select(f => new FaxCoverPage { Name = Path.GetFileNameWithoutExtension(f), Path = f }).ToList();
        }

        /// <summary>Stores a received fax as new for each user with a fax profile (known where the number is one of the user's entities) and reports it.</summary>
        private void OnLineReceived(FaxLineJob job)
        {
            List<FaxClientRecord> records = new List<FaxClientRecord>();
            using (Access access = Access.NewAccess())
            {
                Fax fax = new Fax
                {
                    Direction = ItemDirection.Incoming, JobId = job.JobId, From = job.Number, FaxDate = DateTime.UtcNow, Status = FaxStatus.FAXSTAT_SUCCESS,
                    IsComplete = true, TempLoc = job.FaxFile, Pages = job.Pages
                };
                FaxOps.Insert(access, fax);
                HashSet<EntityBase> related = new HashSet<EntityBase>();
                foreach (Guid userId in EntityDao<FaxUser>.LoadAll(access, "SELECT * FROM FaxUser WHERE CVisRemoved=0", new Parameters()).Select(u => u.UserId).Distinct())
                {
                    IList<EntityBase> callers = new PELDEBEX.Client.Access.Proxy.PhoneNumberDB().FindCallers(userId, new Property.PhoneNumber { Number = job.Number });
                    foreach (EntityBase caller in callers.Where(related.Add))
                        EntityDao<ItemRelation>.Insert(access, new ItemRelation(caller.EntityType, caller.Id, ItemType.Fax, fax.Id, ItemDirection.Incoming));
                    ItemNew itemNew = new ItemNew(userId, ItemType.Fax, fax.Id, ItemDirection.Incoming, callers.Count != 0, false);
                    EntityDao<ItemNew>.Insert(access, itemNew);
                    records.Add(new FaxClientRecord { Fax = FaxOps.Read(access, fax.Id), ItemNew = itemNew });
                }
            }
            records.ForEach(r => StatusChanged?.Invoke(r));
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
