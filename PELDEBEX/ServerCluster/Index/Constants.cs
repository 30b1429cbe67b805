/*
 * Holds the name of a temporary folder as a shared constant.
 */
namespace PELDEBEX.ServerCluster.Index
{
    public class Constants {
        public const string TempFolder = "Temp";
    }
}
