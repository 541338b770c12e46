/*
 * Holds fixed default values used across the library: the logging level, coverage cursor timing,
 * path and connection settings, the remote object lifetime, and auto-flush limits for events and
 * CAN data.
 */
using System.Data.SqlClient;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain
{
    internal class SqlRaceDefaults
    {
        public const int DistributionDialogueLifetimeInSeconds = 0;
        public const LogLevel DefaultLogLevel = LogLevel.Info;
        public const int CoverageCursorServiceInterval = 100;
        public const long CoverageCursorTimeoutShort = 3000000000;
        /// <summary>
        /// Ten times the short timeout, which is 30,000,000,000.
        /// </summary>
        public const long CoverageCursorTimeoutLong = CoverageCursorTimeoutShort * 10;
        public const int MaxPath = 260;
        public const string ContextConnectionString = "context connection=true";
        public const double DefaultRemoteObjectLifetime = 180; //in seconds
        /// <summary>
        /// 1000 * 60 = 60,000.
        /// </summary>
        public const int AutoFlushPeriodForEvents = 1000 * 60;
        public const int AutoFlushThresholdForEvents = 10000;
        public const int AutoFlushThresholdForCanData = 5000;
    }
}
