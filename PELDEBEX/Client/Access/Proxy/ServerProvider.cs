namespace PELDEBEX.Client.Access.Proxy
{
    /// <summary>
    /// The client's way to the server cluster. The cluster runs in the same process here, so each
    /// *DB member of IClientImpl calls the cluster's operations directly (one partial file per part).
    /// </summary>
    public partial interface IClientImpl
    {
    }

    /// <summary>The client's IClientImpl over the server cluster's operations in this process.</summary>
    public partial class ClientImpl : IClientImpl
    {
    }

    public static class ServerProvider
    {
        private static readonly IClientImpl server = new ClientImpl();

        public static IClientImpl Server
        {
            get { return server; }
        }
    }
}
