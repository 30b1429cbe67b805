using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Fax
{
    /// <summary>A fax, sent or received.</summary>
    [Serializable]
    [Item("Fax")]
    public partial class Fax : ObjectBase<Fax>, IIndexItem
    {
        [Field("CVfaxDate")] private DateTime faxDate;
        [Field("CVstatus")] private string status = FaxStatus.InMSMQ.ToString();
        [Field("CVisComplete")] private bool isComplete;
        [Field("CVindexUpdate")] private string indexUpdate = DBIndexUpdateMethod.None.ToString();

        public DateTime FaxDate { get { return faxDate; } set { faxDate = value; } }

        public FaxStatus Status
        {
            get { return (FaxStatus)Enum.Parse(typeof(FaxStatus), status); }
            set { status = value.ToString(); }
        }

        public bool IsComplete { get { return isComplete; } set { isComplete = value; } }

        public DBIndexUpdateMethod IndexUpdate
        {
            get { return (DBIndexUpdateMethod)Enum.Parse(typeof(DBIndexUpdateMethod), indexUpdate); }
            set { indexUpdate = value.ToString(); }
        }
    }

    /// <summary>A fax to send: its recipients, attachments and cover page.</summary>
    [Serializable]
    public partial class FaxSendRequest
    {
    }

    /// <summary>A cover page that the fax server offers.</summary>
    [Serializable]
    public partial class FaxCoverPage
    {
    }
}
