namespace PELDEBEX.ServerCluster.Database
{
    public class Constants
    {
        /// <summary>
        /// 数据访问层参数位置
        /// </summary>
        public const string DatabaseParameterFile = "Parameter.xml";
        /// <summary>
        /// 数据访问层日志文件路径
        /// </summary>
        public const string DatabaseLogFile = "Database.log";
        /// <summary>
        /// 二进制日志
        /// </summary>
        public const string BinaryLogFile = "Binary.log";
    }
}
