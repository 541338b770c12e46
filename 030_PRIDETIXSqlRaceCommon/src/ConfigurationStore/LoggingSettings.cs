using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using System;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
	/// <summary>
	/// Represents the configurable settings for the SQLracePM logging functionality
	/// </summary>
	internal class LoggingSettings
	{
		public const string EncryptionKey = "<logging-settings-encryption-key>"; // Changing this will prevent existing configuration data from being read.
		public const string Name = "LoggingOptions";
		public const string LoggingLevel = "LoggingLevel";
		const string LoggingFilePath = "LogFilePath";
		const string LoggingFilePrefix = "LogFilePrefix";
		public const string LoggingPerSession = "LogFilePerSession";

		/// <summary>
		/// This backing field exists so that every assignment to LogLevel also updates the global
		/// minimum logging level.
		/// </summary>
		private LogLevel logLevel;

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingSettings"/> class.
		/// </summary>
		public LoggingSettings(IEnumerable<Setting> settings)
			: this()
		{
			Populate(settings);
		}

        /// <summary>
		/// Initializes a new instance of the <see cref="LoggingSettings"/> class.
		/// </summary>
		public LoggingSettings()
			: this(PRIDETIX.SqlRace.Common.LogLevel.Info)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingSettings"/> class.
		/// </summary>
		/// <param name="loggingLevel">A <see cref="LogLevel"/> value specifying the requested logging level.</param>
		public LoggingSettings(LogLevel loggingLevel)
			: this(loggingLevel, String.Empty, String.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingSettings"/> class.
		/// </summary>
		/// <param name="loggingLevel">A <see cref="LogLevel"/> value specifying the requested logging level.</param>
		/// <param name="logFilePath">The requested Log File Path.  If null, empty string or "." then log in current working directory.</param>
		/// <param name="logFilePrefix">The requested Log File Prefix.  If null or empty string then no Prefix will be used.</param>
		public LoggingSettings(LogLevel loggingLevel, string logFilePath, string logFilePrefix)
			: this(loggingLevel, logFilePath, logFilePrefix, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingSettings"/> class.
		/// </summary>
		/// <param name="loggingLevel">A <see cref="LogLevel"/> value specifying the requested logging level.</param>
		/// <param name="logFilePath">The requested Log File Path.  If null, empty string or "." then log in current working directory.</param>
		/// <param name="logFilePrefix">The requested Log File Prefix.  If null or empty string then no Prefix will be used.</param>
		/// <param name="logFilePerSession">If true, then suffix a DateTime stamp onto the log file name.</param>
        public LoggingSettings(LogLevel loggingLevel, string logFilePath, string logFilePrefix, bool logFilePerSession)
        {
			this.LogLevel = loggingLevel;
            this.LogFilePath = logFilePath;
			this.LogFilePrefix = logFilePrefix;
			this.LogFilePerSession = logFilePerSession;
		}

		/// <summary>
		/// Gets the level of system logging.
		/// </summary>
		/// <value>The level of the logging.</value>
		public LogLevel LogLevel
		{
			get { return logLevel; }
			set 
			{ 
				logLevel = value;
				// Assigning the level has a side effect: it changes the process-wide logging
				// threshold as well as this object.
				Log.SetMinimumLoggingLevel(logLevel);
			}
		}

		/// <summary>
		/// Gets the basenamne of the configured log file. Note that the log system will further decorate this file name with dates etc.
		/// </summary>
		/// <value>The perstient log file.</value>
		public string LogFilePath { get; private set; }

        public string LogFilePrefix { get; private set; }

		/// <summary>
		/// Gets a <see cref="Boolean"/> value indicating whether per-session logging is requested (i.e. log files are date/time suffixed).
		/// </summary>
		/// <value>The level of the logging.</value>
		public bool LogFilePerSession { get; private set; }

		/// <summary>
		/// Initialises the settings using the specified list of <see cref="Setting"/> objects.
		/// </summary>
		/// <param name="settings">An <see cref="IEnumerable&lt;&gt;"/> collection of <see cref="Setting"/> structures.</param>
		private void Populate(IEnumerable<Setting> settings)
		{
			if (settings == null)
			{
				return;
			}

			// If the list is null, or contains no LoggingLevel entry, the level stays at Info from
			// the chained constructor.
			foreach (var setting in settings)
			{
                switch (setting.Name)
                {
                    case LoggingLevel: 
                        // Stored values come back from the registry as int, so the unboxing cast
                        // to LogLevel works only if LogLevel's underlying type is int.
                        LogLevel = (LogLevel)setting.Value;
                        Log.SetMinimumLoggingLevel((LogLevel)setting.Value);
                        break;
                    // The "as string" cast turns a non-string value into null instead of throwing.
                    case LoggingFilePath: LogFilePath = setting.Value as string;
                        break;
					case LoggingFilePrefix: LogFilePrefix = setting.Value as string;
						break;
					// The flag is stored as text, so only an exact match with "True" sets it; any
					// other value, including "true", gives false.
					case LoggingPerSession : if(setting.Value as string == Boolean.TrueString)
												LogFilePerSession = true;
											else
												LogFilePerSession = false;
						break;
                    default:
                        break;
                }
			}
		}

		/// <summary>
		/// Gets all the properties of the current settings object.
		/// </summary>
		/// <returns></returns>
		public List<Setting> GetSettings()
		{
			// The level is written as an int and the per-session flag as the text from
			// bool.ToString(), which matches how Populate reads them back.
			return new List<Setting>
			       	{
                        new Setting(LoggingLevel, LoggingLevel, (int)LogLevel, false),
                        new Setting(LoggingFilePath, LoggingFilePath, LogFilePath, false),
						new Setting(LoggingFilePrefix, LoggingFilePrefix, LogFilePrefix, false),
						new Setting(LoggingPerSession, LoggingPerSession, LogFilePerSession.ToString(), false)
                    };

		}
	}


}
