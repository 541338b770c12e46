/*
 * Holds runtime settings for the SqlRace domain: cache size, slot sizing and expiry, logging
 * level, metrics logging and server endpoints, along with flush thresholds and periods kept as
 * constants. The constructor fills the settable values from private defaults. The slot values
 * reach outside code only through the explicit ISlotConfiguration members. Assigning LoggerLevel,
 * EnableMetricsLogging or MetricsLoggerIPEndPoint raises ConfigurationChanged with a change type
 * naming that property; no other setter raises it.
 */
namespace PRIDETIX.SqlRace.Domain
{
	using System;
	using System.Net;
	using Common;
	using Common.Extensions;
	using Extensions;
	using Infrastructure.Interfaces;

    /// <summary>
    ///     Configuration rules that are associated with a domain object.
    /// </summary>
    public class SqlRaceConfiguration : ISlotConfiguration, ISqlRaceConfiguration
    {
        private const int DefaultCacheSize = 200000000;
		private const int DefaultPercentageToKeepFree = 10;
		private const int DefaultPercentageToFree = 20;

		private const int DefaultCacheSizeInClr = 10000000;

		/// <summary>
		/// Every constructor call writes this zero into the static DistributionDialogueLifetime,
		/// replacing any value set earlier.
		/// </summary>
		private const int DistributionDialogueLifetimeInSeconds = 0;

		private const LoggerEventType DefaultLogLevel = LoggerEventType.Information;
		/// <summary>
		/// This is the connection string SQL Server CLR code uses for the in-process context
		/// connection.
		/// </summary>
		internal const string ContextConnectionString = "context connection=true";

		//Slots
		internal const int DefaultMaximumSlotSize = 10000000;
		internal const long MaximumSlotTimeRange = 30000000000;

		//Parts
		internal const int DefaultPartExpiryInMilliSeconds = 10000;

		internal const long RowDataRecentDataTimespan = 10000000000;

		internal const double DefaultRemoteObjectLifetime = 180.0;
		internal const int AutoFlushThresholdForPeriodicUpdates = 100;
		internal const int AutoFlushThresholdForSynchroUpdates = 500;

		internal const int AutoFlushThresholdForRowData = 1000000;
		internal const int DefaultSlotSize = 50000;
		internal const int AutoFlushPeriodForSynchro = 7000;
		internal const int AutoFlushPeriodForPeriodic = 5000;
		internal const int AutoFlushPeriodForRowData = 19000;
		internal const int AutoFlushPeriodForEvents = 11000;
		internal const int AutoFlushThresholdForEvents = 10000;

		private bool enableMetricsLogging;
		private IPEndPoint metricsLoggerIPEndPoint;

	    public SqlRaceConfiguration()
        {
            CacheSize = DefaultCacheSize;
            MaximumSlotSize = DefaultMaximumSlotSize;
            PersistSessionConfigAsync = true;

			// HostInSqlClr, StartTimer and IsInTest are internal, so only code in this assembly
			// can change them.
			HostInSqlClr = false;
			enableMetricsLogging = false;

			DistributionDialogueLifetime = DistributionDialogueLifetimeInSeconds;
			PartExpiryInMilliSeconds = DefaultPartExpiryInMilliSeconds;
			PercentageToKeepFree = DefaultPercentageToKeepFree;
			PercentageToFree = DefaultPercentageToFree;

			LoggerLevel = DefaultLogLevel;

			StartTimer = true;
			EnableBackgroundMetricsProcessing = false;
        }

		/// <summary>
		/// Both accessors cast between LogEventType and LoggerEventType by underlying value, so
		/// matching members must keep the same numbers; setting it still raises
		/// ConfigurationChanged through LoggerLevel.
		/// </summary>
		[Obsolete("Use LoggerLevel property on SqlRaceConfiguration object.")]
		public LogEventType LogLevel
		{
			get { return (LogEventType)LoggerLevel; }
			set { LoggerLevel = (LoggerEventType)value; }
		}

		private LoggerEventType loggerLevel;
		public LoggerEventType LoggerLevel
		{
			get 
			{
				return loggerLevel; 
			}
			set 
			{
				loggerLevel = value;
				// The event is raised on every assignment, even one that leaves the value
				// unchanged, and the args carry this instance so handlers can read the new
				// setting.
				ConfigurationChanged.SafeInvoke(this, new ConfigurationChangedEventArgs(ConfigurationChangeType.LoggerLevel, this));
			}
		}
        public bool PersistSessionConfigAsync { get; set; }

        /// <summary>
        /// Only code inside this assembly can subscribe, and only the three notifying setters raise
        /// it.
        /// </summary>
        internal event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;

		public int CacheSize { get; set; }

    	/// <summary>
    	/// Static and fixed at DefaultCacheSizeInClr; unlike CacheSize it cannot be configured.
    	/// </summary>
    	internal static int CacheSizeInClr
		{
			get { return DefaultCacheSizeInClr; }
		}

		public bool StartServer { get; set; }
		public IPEndPoint ServerIPEndPoint { get; set; }

		public bool EnableMetricsLogging
		{
			get
			{
				return enableMetricsLogging;
			}
			set
			{
				enableMetricsLogging = value;
				ConfigurationChanged.SafeInvoke(this, new ConfigurationChangedEventArgs(ConfigurationChangeType.EnableMetricsLoggingChanged, this));
			}
		}

		public IPEndPoint MetricsLoggerIPEndPoint
		{
			get
			{
				return metricsLoggerIPEndPoint;
			}
			set
			{
				metricsLoggerIPEndPoint = value;
				ConfigurationChanged.SafeInvoke(this, new ConfigurationChangedEventArgs(ConfigurationChangeType.MetricsLoggerIPEndPointChanged, this));
			}
		}

		public string ServerDatabaseConnectionString { get; set; }

		/// <summary>
		/// The explicit implementation gives slot code that sees only ISlotConfiguration read-only
		/// access to the internal setting.
		/// </summary>
		int ISlotConfiguration.MaximumSlotSize { get { return MaximumSlotSize; } }
		internal int MaximumSlotSize { get; set; }
		/// <summary>
		/// Because this is static, every instance shares one value, and each constructor resets it
		/// to 0.
		/// </summary>
		internal static int DistributionDialogueLifetime { get; set; }
		/// <summary>
		/// The private getter means outside code can read this value only through the explicit
		/// ISlotConfiguration member below, while internal code may still set it.
		/// </summary>
		internal int PartExpiryInMilliSeconds { private get; set; }
		int ISlotConfiguration.PartExpiryInMilliSeconds { get { return PartExpiryInMilliSeconds; } }
		internal int PercentageToKeepFree { private get; set; }
		int ISlotConfiguration.PercentageToKeepFree { get { return PercentageToKeepFree; } }
		internal int PercentageToFree { private get; set; }
		int ISlotConfiguration.PercentageToFree { get { return PercentageToFree; } }
		internal bool HostInSqlClr { get; set; }
		internal bool StartTimer { get; set; }
		internal bool IsInTest { get; set; }
		public bool EnableBackgroundMetricsProcessing { get; set; }

		/// <summary>
		/// The result lists only four settings; slot, server and metrics endpoint values are left
		/// out.
		/// </summary>
		public override string ToString()
        {
            return string.Format(
                "CacheSize {0}, EnableMetricsLogging {1}, PersistSessionConfigAsync {2}, LoggerLevel {3}",
                CacheSize, EnableMetricsLogging, PersistSessionConfigAsync, LoggerLevel);
        }
    }
}
