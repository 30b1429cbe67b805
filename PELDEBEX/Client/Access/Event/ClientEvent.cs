using PELDEBEX.Client.Framework.Default.Types;

namespace PELDEBEX.Client.Access.Event
{
    /// <summary>The client's link to the server cluster; here the cluster runs in the same process, so it stays connected.</summary>
    public class ClientEvent
    {
        private static readonly ClientEvent s_instance = new ClientEvent();

        public static ClientEvent InstanceOf() { return s_instance; }

        public ConnectionStatus IfConnected { get { return ConnectionStatus.Connected; } }
    }
}

namespace PELDEBEX.Client.Framework.Default.Types
{
    public enum ConnectionStatus
    {
        Disconnected,
        Connected,
        Reconnected
    }
}

namespace PELDEBEX.Client.Framework.Default.EventArgs
{
    /// <summary>The link to the server cluster changed (Default.EventKeys.ConnectionStatus).</summary>
    public class ConnectionStatusEventArgs : System.EventArgs
    {
        public Types.ConnectionStatus Connected { get; set; }

        /// <summary>The progress window of a new sign-in, if one shows.</summary>
        public PELDEBEX.Library.FormLibrary.frmProgress FrmProgress { get; set; }
    }
}
