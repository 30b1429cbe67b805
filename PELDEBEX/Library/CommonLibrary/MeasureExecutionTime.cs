using System;
using System.Diagnostics;
using log4net;

namespace PELDEBEX.Library.CommonLibrary
{
    /// <summary>Logs at debug level how long the block it wraps took.</summary>
    public class MeasureExecutionTime : IDisposable
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(MeasureExecutionTime));
        private readonly string tag;
        private readonly Stopwatch watch = Stopwatch.StartNew();

        public MeasureExecutionTime(string tag)
        {
            this.tag = tag;
        }

        public void Dispose()
        {
            watch.Stop();
            if (logger.IsDebugEnabled)
                logger.DebugFormat("{0} took {1} ms", tag, watch.ElapsedMilliseconds);
        }
    }

    /// <summary>The time source of the database layer.</summary>
    public interface IDateTime
    {
        /// <summary>The UTC time cut to whole seconds, so that it reads back equal from the database.</summary>
        DateTime UtcNowTrimed { get; }
    }

    public class DateTimeProxy : IDateTime
    {
        public DateTime UtcNowTrimed
        {
            get
            {
                DateTime now = DateTime.UtcNow;
                return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
            }
        }
    }
}
