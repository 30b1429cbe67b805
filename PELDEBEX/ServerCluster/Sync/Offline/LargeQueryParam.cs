/*
 * Plain holder carrying one string field, set directly by callers.
 */
namespace PELDEBEX.ServerCluster.Sync.Offline
{
    public class LargeQueryParam
    {
        /// <summary>
        /// Starts null, since the empty constructor never assigns it.
        /// </summary>
        public string ResultFile;
        public LargeQueryParam()
        {
        }
    }
}
