using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Client.Framework.Background.Types;

namespace PELDEBEX.Client.Framework.Background.Types
{
    /// <summary>What a background request asks for: New and Item load an item; the others update or delete it.</summary>
    public enum RequestType { New, Item, UpdateFromHereOnly, DeleteOnFoundFailure, DeleteOnAnyFailure }

    /// <summary>One request for the background manager: load (or drop, when IfAdd is false) the item of this type and id.</summary>
    public class RequestInfo
    {
        public RequestInfo(object owner, RequestType requestType, ItemType itemType, Guid id, object tag, System.EventArgs args)
        {
            Owner = owner;
            RequestType = requestType;
            ItemType = itemType;
            Id = id;
            Tag = tag;
            Args = args;
            IfAdd = true;
        }

        /// <summary>The list that asked, to hand the result back to.</summary>
        public object Owner { get; private set; }
        public RequestType RequestType { get; private set; }
        public ItemType ItemType { get; private set; }
        public Guid Id { get; private set; }
        public object Tag { get; private set; }
        public System.EventArgs Args { get; private set; }
        public bool IfAdd { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Background.EventArgs
{
    /// <summary>Requests for Background.SupportedKeys.AddRequests (the sender names the loader).</summary>
    public class RequestEventArgs : System.EventArgs
    {
        public RequestEventArgs(IList<RequestInfo> requests)
        {
            Requests = requests;
        }

        public IList<RequestInfo> Requests { get; private set; }
    }
}
