using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;
using PhoneNumber = PELDEBEX.ServerCluster.Property.PhoneNumber;
using PhoneRecord = PELDEBEX.ServerCluster.Phone.Phone;

namespace PELDEBEX.Client.Framework.Phone.Action.EventArgs
{
    /// <summary>A call as the phone screens show it (Phone.Viewer.SupportedKeys.Load, Phone.Action.EventKeys.CallUpdated).</summary>
    public partial class NewPhoneEventArgs
    {
        public NewPhoneEventArgs() { }

        public NewPhoneEventArgs(PhoneRecord phone)
        {
            Phone = phone;
        }

        public PhoneRecord Phone { get; set; }

        public ItemDirection ItemDirection { get { return Phone.Direction; } }
    }
}

namespace PELDEBEX.Client.Framework.Phone.LineManager.EventArgs
{
    /// <summary>Whether a phone line can dial now (Phone.LineManager.EventKeys.LineStatusChanged).</summary>
    public class LineStatusArgs : System.EventArgs
    {
        public LineStatusArgs(bool ifEnabled) { IfEnabled = ifEnabled; }

        public bool IfEnabled { get; private set; }
    }

    /// <summary>Opens the dialer with a number and the entity it belongs to (Phone.LineManager.SupportedKeys.DialerLoad).</summary>
    public class DialerLoadArgs : System.EventArgs
    {
        public DialerLoadArgs(IEntityItem entity, PhoneNumber number)
        {
            Entity = entity;
            Number = number;
        }

        public IEntityItem Entity { get; private set; }

        public PhoneNumber Number { get; private set; }
    }
}

// Namespaces that the phone viewer imports but whose types no part holds.
namespace PELDEBEX.Client.Framework.Phone.Item { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Phone.MatchManager.EventArgs { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Phone.PhoneBook.EventArgs { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Compass.Action.EventArgs { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Common.Viewer.EventArgs { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Import { internal static class NamespaceMarker { } }
