/*
 * Presents recorder settings as bindable properties for a property grid and copies each one to and
 * from a legacy key/value store. InitialiseDefaults registers a fallback value for each stored
 * key, and LoadConfiguration reads each key into its property. SaveConfiguration writes them all
 * back when the configuration service raises ConfigurationSaved. Every setter marks the
 * configuration service dirty only when SetProperty returns true. Two disk-space settings are kept
 * in the platform configuration service instead of the legacy store, and the CAN logging flag is
 * kept under a separate legacy path. On save, the wideband minimum lap time is also written to the
 * SQL Race settings store.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Net.NetworkInformation;

using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Recorders.Properties;
using ZenteRix.Platform.Properties;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    /// <summary>
    /// Derives from ConfigurationViewModelBase. The base supplies ConfigurationService, and this
    /// class overrides its InitialiseDefaults, LoadConfiguration and OnDisposeManagedResources
    /// members to work with the recorder's keys.
    /// </summary>
    internal sealed class RecorderConfigurationViewModel : ConfigurationViewModelBase
    {
        /// <summary>
        /// These services are set once in the constructor and never replaced. The environment and
        /// file system providers are used only in InitialiseDefaults, to build two default folder
        /// paths.
        /// </summary>
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        /// <summary>
        /// Used only by HandleShowPropertyDialogCommand to open a folder browser.
        /// </summary>
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        /// <summary>
        /// Holds nearly every setting. Defaults, loading and saving all go through it, keyed by a
        /// path string and a key name.
        /// </summary>
        private readonly ILegacyConfigurationService legacyConfigurationService;
        /// <summary>
        /// Receives a single value, the wideband minimum lap time, which is written on each save.
        /// </summary>
        private readonly ISqlRaceConfigurationService sqlRaceConfigurationService;

        /// <summary>
        /// Each backing field serves one setting. LoadConfiguration assigns them only through their
        /// properties, so every loaded value passes through SetProperty. SaveConfiguration reads
        /// most through the properties but reads widebandMinimumLapTime and
        /// lowDiskSpaceWarningThreshold directly, which gives the same value.
        /// </summary>
        private bool autoDismissConfigSearchDialog;
        private bool autoIncrementRunNumber;
        private int autoRecordConnectionCheckInterval;
        private int checkDiskSpacePollingFrequency;
        private int dataServerAutoRefreshFrequency;
        private int dataServerAutoRefreshReplyTimeout;
        private int dataServerBufferSize;
        private int dataServerConnectionTimeOut;
        private int dataServerReplyTimeout;
        private bool dataServerRetriesEnabled;
        private string dataServers;
        private int dataServerSearchTimeout;
        private bool defaultDisabledStillProcessingParameters;
        private int defaultTimeout;
        private string dtvOffloadExclusionList;
        private bool dtvRenameCachedFiles;
        private bool enableFtpDownload;
        private bool enableLoggingCanData;
        private bool enablePreBuildConfig;
        private bool enableStillProcessingParameters;
        private int ethernetBufferSize;
        private int ethernetOffloadConnectionRetries;
        private int ethernetReceiveTimeout;
        private int ethernetRetries;
        private int ethernetSendTimeout;
        private bool ethernetUploadConfigUniqueResponse;
        private int ethernetUploadMessageExtendedTimeout;
        private int ethernetUploadMessageIntervalTimeout;
        private string liveDataFeedRetrievalPath;
        private string logFileFolder;
        private int lowDiskSpaceWarningThreshold;
        private int messageLogFileSize;
        /// <summary>
        /// Held as the enum here but stored as its Int32 number under the legacy key
        /// MessageLogSetting.
        /// </summary>
        private RecorderMessageLogLevel messageLogLevel;
        private int minimumDiskSpace;
        private string pgvExclusionList;
        private string pgvInclusionList;
        private int pgvRequestTimeout;
        private string pgvStandaloneList;
        private string quadSourcesExcludedFromLapTrigger;
        private bool rawDataLogging;
        private string rawDataRootFolder;
        private string recordingEventScript;
        private bool recordOnlyLiveData;
        private bool recordTelemetryDataFromStart;
        private bool separateVtsRecording;
        private int sequenceNumberAntiWrapTime;
        private int telemetryGuardFilterLength;
        private int telemetryGuardTime;
        private string tempDirectoryForRecordingFiles;
        private bool unloadUnusedPgvsOnStartRecording;
        private int virtualMemoryBlockSize;
        private bool warnWhenConfigIsMissing;
        /// <summary>
        /// Its registered default is the plain string ANY, not a numeric address.
        /// </summary>
        private string wideBandLocalAddress;
        private int widebandMinimumLapTime;

        /// <summary>
        /// configurationService goes to the base constructor and is used later through
        /// this.ConfigurationService. The other five services are kept in readonly fields.
        /// </summary>
        public RecorderConfigurationViewModel(IDialogProvider dialogProvider, IConfigurationService configurationService, ILegacyConfigurationService legacyConfigurationService,
                                              IFileSystemProvider fileSystemProvider, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ISqlRaceConfigurationService sqlRaceConfigurationService)
            : base(configurationService)
        {
            // All services are assigned before Initialise runs, so any override that Initialise
            // reaches finds the fields set instead of null.
            this.dialogProvider = dialogProvider;
            this.legacyConfigurationService = legacyConfigurationService;
            this.sqlRaceConfigurationService = sqlRaceConfigurationService;
            this.fileSystemProvider = fileSystemProvider;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;

            this.Initialise();
            // Reload runs LoadConfiguration again, so unsaved edits in the grid are replaced by
            // the stored values. Each property whose setter sees SetProperty return true marks the
            // configuration dirty again.
            this.ReloadSettingsCommand = new DelegateCommand(this.LoadConfiguration);
            // The parameter is the grid's IPropertyModel for the property being edited. The
            // handler uses it to let the user pick a folder for that property.
            this.ShowPropertyDialogCommand = new DelegateCommand<IPropertyModel>(this.HandleShowPropertyDialogCommand);

            // Listen to save events from this.ConfigurationService.
            this.ConfigurationService.ConfigurationSaved += HandleConfigurationSaved;
        }

        #region Public Properties

        /// <summary>
        /// Stored under legacy key AutoDismissConfigSearch, with a registered default of true. It
        /// is loaded and saved as a bool.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Auto-dismiss config search dialog")]
        public bool AutoDismissConfigSearchDialog
        {
            get
            {
                return this.autoDismissConfigSearchDialog;
            }
            set
            {
                // SetDirty runs only when SetProperty returns true, so whether an assignment
                // dirties the configuration depends on SetProperty's result. Every setter below
                // repeats this pattern, differing only in field and property name.
                if (this.SetProperty(ref this.autoDismissConfigSearchDialog, value, "AutoDismissConfigSearchDialog"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Stored under the legacy key of the same name, with a default of false, and read and
        /// written as a bool.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Auto-increment run number")]
        public bool AutoIncrementRunNumber
        {
            get
            {
                return this.autoIncrementRunNumber;
            }
            set
            {
                if (this.SetProperty(ref this.autoIncrementRunNumber, value, "AutoIncrementRunNumber"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Maps to legacy key MonitorUnitStatusInterval, not to a key named after the property. Its
        /// default is 1000, which the display name treats as milliseconds.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Auto-record connection check interval (ms)")]
        public int AutoRecordConnectionCheckInterval
        {
            get
            {
                return this.autoRecordConnectionCheckInterval;
            }
            set
            {
                if (this.SetProperty(ref this.autoRecordConnectionCheckInterval, value, "AutoRecordConnectionCheckInterval"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Not in the legacy store. It is kept in ConfigurationService under the Recorders category
        /// and Recording subcategory, with the polling-frequency setting name from
        /// PlatformResources, and defaults to 60.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Polling Frequency to check available space (Seconds)")]
        public int CheckDiskSpacePollingFrequency
        {
            get
            {
                return this.checkDiskSpacePollingFrequency;
            }
            set
            {
                if (this.SetProperty(ref this.checkDiskSpacePollingFrequency, value, "CheckDiskSpacePollingFrequency"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key ServerAutoRefreshFreq, default 2000. No range check is made here, so 0 or a
        /// negative integer is stored as entered.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [DisplayName("Server auto-refresh frequency (ms) (0=disable)")]
        public int DataServerAutoRefreshFrequency
        {
            get
            {
                return this.dataServerAutoRefreshFrequency;
            }
            set
            {
                if (this.SetProperty(ref this.dataServerAutoRefreshFrequency, value, "DataServerAutoRefreshFrequency"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key ServerAutoRefreshReplyTimeout, default 100, read and written as an int.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [DisplayName("Server auto-refresh reply timeout (ms)")]
        public int DataServerAutoRefreshReplyTimeout
        {
            get
            {
                return this.dataServerAutoRefreshReplyTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.dataServerAutoRefreshReplyTimeout, value, "DataServerAutoRefreshReplyTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Stored under the legacy key WideBandBufferSize, default 20, although the grid groups it
        /// with the data server settings rather than the wideband ones.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [DisplayName("Data Server buffer size (MB)")]
        public int DataServerBufferSize
        {
            get
            {
                return this.dataServerBufferSize;
            }
            set
            {
                if (this.SetProperty(ref this.dataServerBufferSize, value, "DataServerBufferSize"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Maps to legacy key ServerConnectionRetryTime, default 20000. Load and save both rely on
        /// that exact key string, so changing it in one place alone breaks the round trip.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [DisplayName("Data Server connection timeout (ms)")]
        public int DataServerConnectionTimeOut
        {
            get
            {
                return this.dataServerConnectionTimeOut;
            }
            set
            {
                if (this.SetProperty(ref this.dataServerConnectionTimeOut, value, "DataServerConnectionTimeOut"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key ServerReplyTimeout, default 3000, read and written as an int.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [DisplayName("Server reply timeout (ms)")]
        public int DataServerReplyTimeout
        {
            get
            {
                return this.dataServerReplyTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.dataServerReplyTimeout, value, "DataServerReplyTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key WideBandRetryMode, default false. The property name and the key share no
        /// words.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [DisplayName("Data Server retries enabled")]
        public bool DataServerRetriesEnabled
        {
            get
            {
                return this.dataServerRetriesEnabled;
            }
            set
            {
                if (this.SetProperty(ref this.dataServerRetriesEnabled, value, "DataServerRetriesEnabled"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Free text stored under WideBandDataServers, default empty string. This class neither
        /// splits nor validates the list.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [DisplayName("Data Servers")]
        public string DataServers
        {
            get
            {
                return this.dataServers;
            }
            set
            {
                if (this.SetProperty(ref this.dataServers, value, "DataServers"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key SearchForServersTimeout, default 3000, read and written as an int.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [DisplayName("Timeout for searching for Data Servers (ms)")]
        public int DataServerSearchTimeout
        {
            get
            {
                return this.dataServerSearchTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.dataServerSearchTimeout, value, "DataServerSearchTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key SavedParamsDlgDefaultContinue, default true. The property name and key
        /// differ, so search by the key when tracing where the value is used.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Default disabled 'still processing parameters' to continue")]
        public bool DefaultDisabledStillProcessingParameters
        {
            get
            {
                return this.defaultDisabledStillProcessingParameters;
            }
            set
            {
                if (this.SetProperty(ref this.defaultDisabledStillProcessingParameters, value, "DefaultDisabledStillProcessingParameters"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key DefaultTimeout, default 200. The grid groups it with the unit communication
        /// settings.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Default timeout (ms)")]
        public int DefaultTimeout
        {
            get
            {
                return this.defaultTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.defaultTimeout, value, "DefaultTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Free text under DTVOffloadExclusionList, default empty. This class does not check the
        /// list's format.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("DTV offload exclusion list")]
        public string DtvOffloadExclusionList
        {
            get
            {
                return this.dtvOffloadExclusionList;
            }
            set
            {
                if (this.SetProperty(ref this.dtvOffloadExclusionList, value, "DtvOffloadExclusionList"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key RenameDtvCachedFiles, which orders its words differently from the property
        /// name. Default false.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("DTV rename cached files")]
        public bool DtvRenameCachedFiles
        {
            get
            {
                return this.dtvRenameCachedFiles;
            }
            set
            {
                if (this.SetProperty(ref this.dtvRenameCachedFiles, value, "DtvRenameCachedFiles"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EnableFTPDownload, default false. It is the last value in the default, load
        /// and save sequences.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Enable FTP download")]
        public bool EnableFtpDownload
        {
            get
            {
                return this.enableFtpDownload;
            }
            set
            {
                if (this.SetProperty(ref this.enableFtpDownload, value, "EnableFtpDownload"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// The only setting kept under Resources.AtlasAdvRecSettingsPath instead of AdvRecSettings.
        /// Its default, load and save all use that path with key EnableLoggingCanData, and the
        /// default is false.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Enable Logging Can data")]
        public bool EnableLoggingCanData
        {
            get
            {
                return this.enableLoggingCanData;
            }
            set
            {
                if (this.SetProperty(ref this.enableLoggingCanData, value, "EnableLoggingCanData"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EnablePreBuildConfig, default false, read and written as a bool.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Enable pre-build configuration")]
        public bool EnablePreBuildConfig
        {
            get
            {
                return this.enablePreBuildConfig;
            }
            set
            {
                if (this.SetProperty(ref this.enablePreBuildConfig, value, "EnablePreBuildConfig"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EnableAbortSavedParamsDlg, default true. It pairs with
        /// DefaultDisabledStillProcessingParameters, whose key also names the saved-params dialog.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Enable 'still processing parameters' dialog")]
        public bool EnableStillProcessingParameters
        {
            get
            {
                return this.enableStillProcessingParameters;
            }
            set
            {
                if (this.SetProperty(ref this.enableStillProcessingParameters, value, "EnableStillProcessingParameters"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EthernetBufferSize, default 5, which the display name reads as megabytes.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Ethernet buffer size (MB)")]
        public int EthernetBufferSize
        {
            get
            {
                return this.ethernetBufferSize;
            }
            set
            {
                if (this.SetProperty(ref this.ethernetBufferSize, value, "EthernetBufferSize"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Stored under EthernetUploadConnectionRetries even though the property name says offload.
        /// Default 10.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Ethernet offload connection retries")]
        public int EthernetOffloadConnectionRetries
        {
            get
            {
                return this.ethernetOffloadConnectionRetries;
            }
            set
            {
                if (this.SetProperty(ref this.ethernetOffloadConnectionRetries, value, "EthernetOffloadConnectionRetries"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EthernetReceiveTimeout, default 500.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Ethernet receive timeout (ms)")]
        public int EthernetReceiveTimeout
        {
            get
            {
                return this.ethernetReceiveTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.ethernetReceiveTimeout, value, "EthernetReceiveTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EthernetRetries, default 1.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Ethernet retries")]
        public int EthernetRetries
        {
            get
            {
                return this.ethernetRetries;
            }
            set
            {
                if (this.SetProperty(ref this.ethernetRetries, value, "EthernetRetries"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EthernetSendTimeout, default 500.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Ethernet send timeout (ms)")]
        public int EthernetSendTimeout
        {
            get
            {
                return this.ethernetSendTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.ethernetSendTimeout, value, "EthernetSendTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EthernetUploadCfgResponse, default false.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Ethernet upload config unique response")]
        public bool EthernetUploadConfigUniqueResponse
        {
            get
            {
                return this.ethernetUploadConfigUniqueResponse;
            }
            set
            {
                if (this.SetProperty(ref this.ethernetUploadConfigUniqueResponse, value, "EthernetUploadConfigUniqueResponse"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EthernetUploadExtendTimeout, default 500.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Ethernet upload message extended timeout (ms)")]
        public int EthernetUploadMessageExtendedTimeout
        {
            get
            {
                return this.ethernetUploadMessageExtendedTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.ethernetUploadMessageExtendedTimeout, value, "EthernetUploadMessageExtendedTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key EthernetUploadMsgTimeout, with a registered default of 3.
        /// </summary>
        [LocalizedCategory("RecorderCategoryUnitComms", typeof(Resources))]
        [DisplayName("Ethernet upload message interval timeout (ms)")]
        public int EthernetUploadMessageIntervalTimeout
        {
            get
            {
                return this.ethernetUploadMessageIntervalTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.ethernetUploadMessageIntervalTimeout, value, "EthernetUploadMessageIntervalTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key ADSLDFFilePath. Its default is not a constant: it is the ATLAS root path from
        /// the environment provider joined with LDS, worked out each time InitialiseDefaults runs.
        /// </summary>
        [LocalizedCategory("RecorderCategoryLiveDataFeed", typeof(Resources))]
        [DisplayName("Live data feed retrieval path")]
        public string LiveDataFeedRetrievalPath
        {
            get
            {
                return this.liveDataFeedRetrievalPath;
            }
            set
            {
                if (this.SetProperty(ref this.liveDataFeedRetrievalPath, value, "LiveDataFeedRetrievalPath"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key LogFileFolder. Its default is the ATLAS root path joined with Log through the
        /// file system provider.
        /// </summary>
        [LocalizedCategory("RecorderCategoryLoggingDebug", typeof(Resources))]
        [DisplayName("Log file folder")]
        public string LogFileFolder
        {
            get
            {
                return this.logFileFolder;
            }
            set
            {
                if (this.SetProperty(ref this.logFileFolder, value, "LogFileFolder"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Kept in ConfigurationService rather than the legacy store, default 1024. It is loaded
        /// through TryGetInt32Value and saved with ConfigurationService.WriteValue.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Low Disk Space Warning Threshold (MB)")]
        public int LowDiskSpaceWarningThreshold
        {
            get
            {
                return this.lowDiskSpaceWarningThreshold;
            }
            set
            {
                if (this.SetProperty(ref this.lowDiskSpaceWarningThreshold, value, "LowDiskSpaceWarningThreshold"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key MaxLogFileSizeMB, default 5.
        /// </summary>
        [LocalizedCategory("RecorderCategoryLoggingDebug", typeof(Resources))]
        [DisplayName("Message log file size (MB)")]
        public int MessageLogFileSize
        {
            get
            {
                return this.messageLogFileSize;
            }
            set
            {
                if (this.SetProperty(ref this.messageLogFileSize, value, "MessageLogFileSize"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Stored as an integer under legacy key MessageLogSetting, default 0. LoadConfiguration
        /// turns it back into the enum with Enum.Parse, and SaveConfiguration casts it to Int32.
        /// </summary>
        [LocalizedCategory("RecorderCategoryLoggingDebug", typeof(Resources))]
        [DisplayName("Message log level (for debugging)")]
        public RecorderMessageLogLevel MessageLogLevel
        {
            get
            {
                return this.messageLogLevel;
            }
            set
            {
                if (this.SetProperty(ref this.messageLogLevel, value, "MessageLogLevel"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key MinimumDiskSpace, default 500. It is separate from
        /// LowDiskSpaceWarningThreshold, which is kept in ConfigurationService with a default of
        /// 1024.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Minimum disk space (MB)")]
        public int MinimumDiskSpace
        {
            get
            {
                return this.minimumDiskSpace;
            }
            set
            {
                if (this.SetProperty(ref this.minimumDiskSpace, value, "MinimumDiskSpace"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key ADSLDFPGVExclusionList, whose prefix matches the live data feed path key
        /// rather than the property name. Default empty.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("PGV exclusion list")]
        public string PgvExclusionList
        {
            get
            {
                return this.pgvExclusionList;
            }
            set
            {
                if (this.SetProperty(ref this.pgvExclusionList, value, "PgvExclusionList"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key PGVInclusionList, default empty string.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("PGV inclusion list")]
        public string PgvInclusionList
        {
            get
            {
                return this.pgvInclusionList;
            }
            set
            {
                if (this.SetProperty(ref this.pgvInclusionList, value, "PgvInclusionList"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key PGVRequestTimeout, default 30. Unlike most timeouts here, its display name
        /// gives the unit as seconds.
        /// </summary>
        [LocalizedCategory("RecorderCategoryLiveDataFeed", typeof(Resources))]
        [DisplayName("PGV request timeout (s)")]
        public int PgvRequestTimeout
        {
            get
            {
                return this.pgvRequestTimeout;
            }
            set
            {
                if (this.SetProperty(ref this.pgvRequestTimeout, value, "PgvRequestTimeout"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key PGVStandaloneList, default empty. This class does not parse or check the
        /// hexadecimal content that the label mentions.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("PGV stand-alone list (HEX)")]
        public string PgvStandaloneList
        {
            get
            {
                return this.pgvStandaloneList;
            }
            set
            {
                if (this.SetProperty(ref this.pgvStandaloneList, value, "PgvStandaloneList"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key LapExcludedQuadSources, default empty string.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Quad sources excluded from lap trigger")]
        public string QuadSourcesExcludedFromLapTrigger
        {
            get
            {
                return this.quadSourcesExcludedFromLapTrigger;
            }
            set
            {
                if (this.SetProperty(ref this.quadSourcesExcludedFromLapTrigger, value, "QuadSourcesExcludedFromLapTrigger"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key RawDataLogging, default false.
        /// </summary>
        [LocalizedCategory("RecorderCategoryLoggingDebug", typeof(Resources))]
        [DisplayName("Raw data logging")]
        public bool RawDataLogging
        {
            get
            {
                return this.rawDataLogging;
            }
            set
            {
                if (this.SetProperty(ref this.rawDataLogging, value, "RawDataLogging"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key RawDataRootFolder, default empty string.
        /// </summary>
        [LocalizedCategory("RecorderCategoryLoggingDebug", typeof(Resources))]
        [DisplayName("Raw data root folder")]
        public string RawDataRootFolder
        {
            get
            {
                return this.rawDataRootFolder;
            }
            set
            {
                if (this.SetProperty(ref this.rawDataRootFolder, value, "RawDataRootFolder"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key RecordingEventScript, default empty string.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Recording event script")]
        public string RecordingEventScript
        {
            get
            {
                return this.recordingEventScript;
            }
            set
            {
                if (this.SetProperty(ref this.recordingEventScript, value, "RecordingEventScript"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key RecordOnlyLive, default false.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Record only LIVE data")]
        public bool RecordOnlyLiveData
        {
            get
            {
                return this.recordOnlyLiveData;
            }
            set
            {
                if (this.SetProperty(ref this.recordOnlyLiveData, value, "RecordOnlyLiveData"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key RecordTelemetryFromStart, default false.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Record telemetry data from start")]
        public bool RecordTelemetryDataFromStart
        {
            get
            {
                return this.recordTelemetryDataFromStart;
            }
            set
            {
                if (this.SetProperty(ref this.recordTelemetryDataFromStart, value, "RecordTelemetryDataFromStart"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Browsable(false) hides it from the property grid. The constructor sets it once to a
        /// command that runs LoadConfiguration.
        /// </summary>
        [Browsable(false)]
        public ICommand ReloadSettingsCommand { get; private set; }

        /// <summary>
        /// Legacy key SeparateVtsRecording, default false.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Separate vTAG Session")]
        public bool SeparateVtsRecording
        {
            get
            {
                return this.separateVtsRecording;
            }
            set
            {
                if (this.SetProperty(ref this.separateVtsRecording, value, "SeparateVtsRecording"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key AntiWrapTime, default 0, which the display name treats as disabled.
        /// </summary>
        [LocalizedCategory("RecorderCategoryTelemetry", typeof(Resources))]
        [DisplayName("Sequence number anti-wrap time (hours) (0=disabled)")]
        public int SequenceNumberAntiWrapTime
        {
            get
            {
                return this.sequenceNumberAntiWrapTime;
            }
            set
            {
                if (this.SetProperty(ref this.sequenceNumberAntiWrapTime, value, "SequenceNumberAntiWrapTime"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Hidden from the grid. Its delegate, HandleShowPropertyDialogCommand, reads the
        /// IPropertyModel parameter directly, so the parameter must be a property model.
        /// </summary>
        [Browsable(false)]
        public ICommand ShowPropertyDialogCommand { get; private set; }

        /// <summary>
        /// Legacy key TelemetryGuardSynchronizationLength, which names the setting differently from
        /// the property. Default 10.
        /// </summary>
        [LocalizedCategory("RecorderCategoryTelemetry", typeof(Resources))]
        [DisplayName("Telemetry guard filter length")]
        public int TelemetryGuardFilterLength
        {
            get
            {
                return this.telemetryGuardFilterLength;
            }
            set
            {
                if (this.SetProperty(ref this.telemetryGuardFilterLength, value, "TelemetryGuardFilterLength"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key TelemetryGuardTime, default 0.
        /// </summary>
        [LocalizedCategory("RecorderCategoryTelemetry", typeof(Resources))]
        [DisplayName("Telemetry guard time (s)")]
        public int TelemetryGuardTime
        {
            get
            {
                return this.telemetryGuardTime;
            }
            set
            {
                if (this.SetProperty(ref this.telemetryGuardTime, value, "TelemetryGuardTime"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key TempRecordingDirectory, default empty string, matching the blank default
        /// named in the label.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Temporary directory for recording files (default: blank)")]
        public string TempDirectoryForRecordingFiles
        {
            get
            {
                return this.tempDirectoryForRecordingFiles;
            }
            set
            {
                if (this.SetProperty(ref this.tempDirectoryForRecordingFiles, value, "TempDirectoryForRecordingFiles"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key ClearPgvCacheOnStartRec, default false.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Unload unused PGVs on start recording")]
        public bool UnloadUnusedPgvsOnStartRecording
        {
            get
            {
                return this.unloadUnusedPgvsOnStartRecording;
            }
            set
            {
                if (this.SetProperty(ref this.unloadUnusedPgvsOnStartRecording, value, "UnloadUnusedPgvsOnStartRecording"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key MemoryBlockSize, default 5120. At the label's KB unit that is 5120 / 1024 = 5
        /// MB.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Virtual memory block size (KB)")]
        public int VirtualMemoryBlockSize
        {
            get
            {
                return this.virtualMemoryBlockSize;
            }
            set
            {
                if (this.SetProperty(ref this.virtualMemoryBlockSize, value, "VirtualMemoryBlockSize"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key WarnMissingConfig. Unlike the other legacy keys, InitialiseDefaults registers
        /// no default for it.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Warn when config is missing")]
        public bool WarnWhenConfigIsMissing
        {
            get
            {
                return this.warnWhenConfigIsMissing;
            }
            set
            {
                if (this.SetProperty(ref this.warnWhenConfigIsMissing, value, "WarnWhenConfigIsMissing"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key WideBandLocalAddress, default the string ANY. The grid edits it through
        /// NetworkInterfaceAddressTypeConverter, but the stored value is a plain string.
        /// </summary>
        [LocalizedCategory("RecorderCategoryDataServer", typeof(Resources))]
        [TypeConverter(typeof(NetworkInterfaceAddressTypeConverter))]
        [DisplayName("Wide Band local address")]
        public string WideBandLocalAddress
        {
            get
            {
                return this.wideBandLocalAddress;
            }
            set
            {
                if (this.SetProperty(ref this.wideBandLocalAddress, value, "WideBandLocalAddress"))
                {
                    this.SetDirty();
                }
            }
        }

        /// <summary>
        /// Legacy key WidebandMinLapTime, default 10. On save it is also written to the SQL Race
        /// application setting PlatformResources.WidebandMinLapTime.
        /// </summary>
        [LocalizedCategory("RecorderCategoryGeneral", typeof(Resources))]
        [DisplayName("Wideband minimum lap time (secs)")]
        public int WidebandMinimumLapTime
        {
            get
            {
                return this.widebandMinimumLapTime;
            }
            set
            {
                if (this.SetProperty(ref this.widebandMinimumLapTime, value, "WidebandMinimumLapTime"))
                {
                    this.SetDirty();
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Detaches the ConfigurationSaved handler before base disposal, so a disposed view model
        /// no longer writes its values when the service saves.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            // The removal works because a delegate for the same instance method on the same object
            // compares equal to the one added in the constructor.
            this.ConfigurationService.ConfigurationSaved -= this.HandleConfigurationSaved;

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Registers a fallback for each stored key. The key strings and value types here must
        /// match those in LoadConfiguration and SaveConfiguration exactly, or the default and the
        /// stored value end up under different names.
        /// </summary>
        protected override void InitialiseDefaults()
        {
            // Base defaults are registered first, then the recorder-specific ones.
            base.InitialiseDefaults();

            // Each default is passed as a bool, int or string, the same type LoadConfiguration
            // later reads for that key.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "AutoDismissConfigSearch", true);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "AutoIncrementRunNumber", false);
            // MonitorUnitStatusInterval backs AutoRecordConnectionCheckInterval. Keys and property
            // names often differ, so each pairing is fixed by the key string alone.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "MonitorUnitStatusInterval", 1000);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "ServerAutoRefreshFreq", 2000);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "ServerAutoRefreshReplyTimeout", 100);
            // WideBandBufferSize, default 20, is the store key behind DataServerBufferSize.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "WideBandBufferSize", 20);
            // ServerConnectionRetryTime, default 20000, is the store key behind
            // DataServerConnectionTimeOut.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "ServerConnectionRetryTime", 20000);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "ServerReplyTimeout", 3000);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "WideBandRetryMode", false);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "WideBandDataServers", string.Empty);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "SearchForServersTimeout", 3000);
            // SavedParamsDlgDefaultContinue and EnableAbortSavedParamsDlg both default to true and
            // back the two still-processing-parameters properties.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "SavedParamsDlgDefaultContinue", true);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "DefaultTimeout", 200);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "DTVOffloadExclusionList", string.Empty);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "RenameDtvCachedFiles", false);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EnableAbortSavedParamsDlg", true);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EthernetBufferSize", 5);
            // EthernetUploadConnectionRetries, default 10, backs EthernetOffloadConnectionRetries.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EthernetUploadConnectionRetries", 10);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EthernetReceiveTimeout", 500);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EthernetRetries", 1);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EthernetSendTimeout", 500);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EthernetUploadCfgResponse", false);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EthernetUploadExtendTimeout", 500);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EthernetUploadMsgTimeout", 3);

            // Built at run time from the root path the environment provider reports, so this
            // default follows that path instead of being a constant.
            string defaultLaunchPadPath = this.fileSystemProvider.CombinePaths(this.atlasEnvironmentInfoProvider.Atlas9RootPath, "LDS");
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "ADSLDFFilePath", defaultLaunchPadPath);

            // Built the same way as the live data feed path, but with the Log folder name.
            string defaultLogPath = this.fileSystemProvider.CombinePaths(this.atlasEnvironmentInfoProvider.Atlas9RootPath, "Log");
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "LogFileFolder", defaultLogPath);

            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "MaxLogFileSizeMB", 5);
            // The integer 0 here becomes RecorderMessageLogLevel value 0 when LoadConfiguration
            // parses it.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "MessageLogSetting", 0);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "MinimumDiskSpace", 500);
            // ADSLDFPGVExclusionList backs PgvExclusionList, while PGVInclusionList and
            // PGVStandaloneList keep names close to their properties.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "ADSLDFPGVExclusionList", string.Empty);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "PGVInclusionList", string.Empty);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "PGVRequestTimeout", 30);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "PGVStandaloneList", string.Empty);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "LapExcludedQuadSources", string.Empty);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "RawDataLogging", false);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "RawDataRootFolder", string.Empty);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "RecordingEventScript", string.Empty);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "RecordOnlyLive", false);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "RecordTelemetryFromStart", false);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "SeparateVtsRecording", false);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "AntiWrapTime", 0);
            // TelemetryGuardSynchronizationLength, default 10, backs TelemetryGuardFilterLength.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "TelemetryGuardSynchronizationLength", 10);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "TelemetryGuardTime", 0);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "TempRecordingDirectory", string.Empty);
            // ClearPgvCacheOnStartRec backs UnloadUnusedPgvsOnStartRecording, and MemoryBlockSize
            // backs VirtualMemoryBlockSize.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "ClearPgvCacheOnStartRec", false);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "MemoryBlockSize", 5120);
            // The default is the text ANY, not an address.
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "WideBandLocalAddress", "ANY");
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "WidebandMinLapTime", 10);
            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EnablePreBuildConfig", false);

            // The two disk-space settings use ConfigurationService.RegisterDefaultValue with
            // category, subcategory and setting name from PlatformResources. The trailing false is
            // passed again to the matching WriteValue calls in SaveConfiguration.
            this.ConfigurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryRecorders, 
                PlatformResources.SettingsSubCategoryRecording,
                PlatformResources.RecorderConfigLowDiskSpaceThresholdSettingName, 
                1024,
                false);

            // The polling frequency defaults to 60, which the property's label treats as seconds.
            this.ConfigurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryRecorders, 
                PlatformResources.SettingsSubCategoryRecording,
                PlatformResources.RecorderConfigLowDiskSpacePollingFrequencySettingName, 
                60,
                false);

			
			// This default goes under Resources.AtlasAdvRecSettingsPath, the same path
			// LoadConfiguration and SaveConfiguration use for EnableLoggingCanData.
			this.legacyConfigurationService.SetDefaultValue(Resources.AtlasAdvRecSettingsPath, "EnableLoggingCanData", false);

            this.legacyConfigurationService.SetDefaultValue(AdvRecSettings, "EnableFTPDownload", false);
        }

        /// <summary>
        /// Copies each stored value into its property, so every change passes through SetProperty
        /// and SetDirty. The reload command also runs this method.
        /// </summary>
        protected override void LoadConfiguration()
        {
            // Three scratch variables are reused for every read. Each GetValue call fills its out
            // argument before the next line assigns it to a property.
            int intValue;
            bool boolValue;
            string stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "AutoDismissConfigSearch", out boolValue, false);
            this.AutoDismissConfigSearchDialog = boolValue;

            // WarnMissingConfig is read here even though its property comes later in the class.
            // Each read stands alone, so the order of reads does not matter.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "WarnMissingConfig", out boolValue, false);
            this.WarnWhenConfigIsMissing = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "AutoIncrementRunNumber", out boolValue, false);
            this.AutoIncrementRunNumber = boolValue;

            // Key names differ from property names from here on. For example,
            // MonitorUnitStatusInterval fills AutoRecordConnectionCheckInterval.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "MonitorUnitStatusInterval", out intValue, false);
            this.AutoRecordConnectionCheckInterval = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "ServerAutoRefreshFreq", out intValue, false);
            this.DataServerAutoRefreshFrequency = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "ServerAutoRefreshReplyTimeout", out intValue, false);
            this.DataServerAutoRefreshReplyTimeout = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "WideBandBufferSize", out intValue, false);
            this.DataServerBufferSize = intValue;

            // ServerConnectionRetryTime fills DataServerConnectionTimeOut. SaveConfiguration
            // writes the same key back.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "ServerConnectionRetryTime", out intValue, false);
            this.DataServerConnectionTimeOut = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "ServerReplyTimeout", out intValue, false);
            this.DataServerReplyTimeout = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "WideBandRetryMode", out boolValue, false);
            this.DataServerRetriesEnabled = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "WideBandDataServers", out stringValue, false);
            this.DataServers = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "SearchForServersTimeout", out intValue, false);
            this.DataServerSearchTimeout = intValue;

            // SavedParamsDlgDefaultContinue fills DefaultDisabledStillProcessingParameters.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "SavedParamsDlgDefaultContinue", out boolValue, false);
            this.DefaultDisabledStillProcessingParameters = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "DefaultTimeout", out intValue, false);
            this.DefaultTimeout = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "DTVOffloadExclusionList", out stringValue, false);
            this.DtvOffloadExclusionList = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "RenameDtvCachedFiles", out boolValue, false);
            this.DtvRenameCachedFiles = boolValue;

            // EnableAbortSavedParamsDlg fills EnableStillProcessingParameters.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "EnableAbortSavedParamsDlg", out boolValue, false);
            this.EnableStillProcessingParameters = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EthernetBufferSize", out intValue, false);
            this.EthernetBufferSize = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EthernetUploadConnectionRetries", out intValue, false);
            this.EthernetOffloadConnectionRetries = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EthernetReceiveTimeout", out intValue, false);
            this.EthernetReceiveTimeout = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EthernetRetries", out intValue, false);
            this.EthernetRetries = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EthernetSendTimeout", out intValue, false);
            this.EthernetSendTimeout = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EthernetUploadCfgResponse", out boolValue, false);
            this.EthernetUploadConfigUniqueResponse = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EthernetUploadExtendTimeout", out intValue, false);
            this.EthernetUploadMessageExtendedTimeout = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EthernetUploadMsgTimeout", out intValue, false);
            this.EthernetUploadMessageIntervalTimeout = intValue;

            // ADSLDFFilePath fills LiveDataFeedRetrievalPath. Its default came from the
            // environment root path.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "ADSLDFFilePath", out stringValue, false);
            this.LiveDataFeedRetrievalPath = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "LogFileFolder", out stringValue, false);
            this.LogFileFolder = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "MaxLogFileSizeMB", out intValue, false);
            this.MessageLogFileSize = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "MessageLogSetting", out intValue, false);
            // Converts through the decimal string. For example, a stored 2 becomes "2", which
            // Enum.Parse maps to RecorderMessageLogLevel value 2. Enum.Parse accepts a numeric
            // string even when no member has that value, and the cast is needed because Enum.Parse
            // returns object.
            this.MessageLogLevel = (RecorderMessageLogLevel)Enum.Parse(typeof(RecorderMessageLogLevel), intValue.ToString());

            this.legacyConfigurationService.GetValue(AdvRecSettings, "MinimumDiskSpace", out intValue, false);
            this.MinimumDiskSpace = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "ADSLDFPGVExclusionList", out stringValue, false);
            this.PgvExclusionList = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "PGVInclusionList", out stringValue, false);
            this.PgvInclusionList = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "PGVRequestTimeout", out intValue, false);
            this.PgvRequestTimeout = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "PGVStandaloneList", out stringValue, false);
            this.PgvStandaloneList = stringValue;

            // LapExcludedQuadSources fills QuadSourcesExcludedFromLapTrigger.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "LapExcludedQuadSources", out stringValue, false);
            this.QuadSourcesExcludedFromLapTrigger = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "RawDataLogging", out boolValue, false);
            this.RawDataLogging = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "RawDataRootFolder", out stringValue, false);
            this.RawDataRootFolder = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "RecordingEventScript", out stringValue, false);
            this.RecordingEventScript = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "RecordOnlyLive", out boolValue, false);
            this.RecordOnlyLiveData = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "RecordTelemetryFromStart", out boolValue, false);
            this.RecordTelemetryDataFromStart = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "SeparateVtsRecording", out boolValue, false);
            this.SeparateVtsRecording = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "AntiWrapTime", out intValue, false);
            this.SequenceNumberAntiWrapTime = intValue;

            // TelemetryGuardSynchronizationLength fills TelemetryGuardFilterLength.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "TelemetryGuardSynchronizationLength", out intValue, false);
            this.TelemetryGuardFilterLength = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "TelemetryGuardTime", out intValue, false);
            this.TelemetryGuardTime = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "TempRecordingDirectory", out stringValue, false);
            this.TempDirectoryForRecordingFiles = stringValue;

            // ClearPgvCacheOnStartRec fills UnloadUnusedPgvsOnStartRecording, and MemoryBlockSize
            // fills VirtualMemoryBlockSize below.
            this.legacyConfigurationService.GetValue(AdvRecSettings, "ClearPgvCacheOnStartRec", out boolValue, false);
            this.UnloadUnusedPgvsOnStartRecording = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "MemoryBlockSize", out intValue, false);
            this.VirtualMemoryBlockSize = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "WideBandLocalAddress", out stringValue, false);
            this.WideBandLocalAddress = stringValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "WidebandMinLapTime", out intValue, false);
            this.WidebandMinimumLapTime = intValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EnablePreBuildConfig", out boolValue, false);
            this.EnablePreBuildConfig = boolValue;

            // The Boolean that TryGetInt32Value returns is not checked, so intValue takes whatever
            // the call assigns to its out parameter.
            this.ConfigurationService.TryGetInt32Value(PlatformResources.SettingsCategoryRecorders, 
                                                       PlatformResources.SettingsSubCategoryRecording, 
                                                       PlatformResources.RecorderConfigLowDiskSpaceThresholdSettingName,
                                                       out intValue);
            this.LowDiskSpaceWarningThreshold = intValue;

            // The polling frequency is read the same way as the threshold, and its success result
            // is likewise not checked.
            this.ConfigurationService.TryGetInt32Value(PlatformResources.SettingsCategoryRecorders, 
                                                       PlatformResources.SettingsSubCategoryRecording, 
                                                       PlatformResources.RecorderConfigLowDiskSpacePollingFrequencySettingName,
                                                       out intValue);
            this.CheckDiskSpacePollingFrequency = intValue;

            // Read from Resources.AtlasAdvRecSettingsPath, where its default was registered.
            this.legacyConfigurationService.GetValue(Resources.AtlasAdvRecSettingsPath, "EnableLoggingCanData", out boolValue, false);
            this.EnableLoggingCanData = boolValue;

            this.legacyConfigurationService.GetValue(AdvRecSettings, "EnableFTPDownload", out boolValue, false);
            this.EnableFtpDownload = boolValue;
        }

        /// <summary>
        /// The backslash-separated path shared by nearly every legacy default, read and write. The
        /// doubled backslashes are C# escapes, so the path holds single backslashes. As a static
        /// field, it is initialised before any instance constructor runs.
        /// </summary>
        private static string AdvRecSettings = "ATLAS\\9.0\\AdvRecSettings";

        #endregion

        /// <summary>
        /// Runs on the service's ConfigurationSaved event and writes every view-model value back to
        /// storage.
        /// </summary>
        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            this.SaveConfiguration();
        }

        /// <summary>
        /// Opens a folder browser starting from the edited property's current text, then stores the
        /// chosen folder back into the grid's property model.
        /// </summary>
        private void HandleShowPropertyDialogCommand(IPropertyModel propertyModel)
        {
            string oldPath = propertyModel.ValueAsString;

            string newPath = dialogProvider.ShowFolderBrowserDialog(oldPath, null, null, true);
            // Only a result other than the empty string replaces the value. An empty result keeps
            // the old text.
            if (newPath != string.Empty)
            {
                // Assigns through the property model, so the change goes to whichever property the
                // dialog was opened for.
                propertyModel.Value = newPath;
            }
        }

        /// <summary>
        /// Writes each property to the same key that LoadConfiguration reads. Legacy writes come
        /// first, then SQL Race, then the platform settings, and ConfigurationService.SaveChanges
        /// comes last.
        /// </summary>
        private void SaveConfiguration()
        {
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "AutoDismissConfigSearch", this.AutoDismissConfigSearchDialog);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "WarnMissingConfig", this.WarnWhenConfigIsMissing);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "AutoIncrementRunNumber", this.AutoIncrementRunNumber);
            // The int properties are written back under their store keys. For example,
            // AutoRecordConnectionCheckInterval goes to MonitorUnitStatusInterval.
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "MonitorUnitStatusInterval", this.AutoRecordConnectionCheckInterval);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "ServerAutoRefreshFreq", this.DataServerAutoRefreshFrequency);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "ServerAutoRefreshReplyTimeout", this.DataServerAutoRefreshReplyTimeout);
            // DataServerBufferSize goes to WideBandBufferSize, and the next line writes
            // DataServerConnectionTimeOut to ServerConnectionRetryTime.
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "WideBandBufferSize", this.DataServerBufferSize);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "ServerConnectionRetryTime", this.DataServerConnectionTimeOut);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "ServerReplyTimeout", this.DataServerReplyTimeout);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "WideBandRetryMode", this.DataServerRetriesEnabled);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "WideBandDataServers", this.DataServers);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "SearchForServersTimeout", this.DataServerSearchTimeout);
            // The two still-processing-parameters flags go to SavedParamsDlgDefaultContinue here
            // and to EnableAbortSavedParamsDlg a few lines below.
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "SavedParamsDlgDefaultContinue", this.DefaultDisabledStillProcessingParameters);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "DefaultTimeout", this.DefaultTimeout);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "DTVOffloadExclusionList", this.DtvOffloadExclusionList);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "RenameDtvCachedFiles", this.DtvRenameCachedFiles);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EnableAbortSavedParamsDlg", this.EnableStillProcessingParameters);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EthernetBufferSize", this.EthernetBufferSize);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EthernetUploadConnectionRetries", this.EthernetOffloadConnectionRetries);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EthernetReceiveTimeout", this.EthernetReceiveTimeout);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EthernetRetries", this.EthernetRetries);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EthernetSendTimeout", this.EthernetSendTimeout);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EthernetUploadCfgResponse", this.EthernetUploadConfigUniqueResponse);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EthernetUploadExtendTimeout", this.EthernetUploadMessageExtendedTimeout);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EthernetUploadMsgTimeout", this.EthernetUploadMessageIntervalTimeout);
            // LiveDataFeedRetrievalPath goes to ADSLDFFilePath, the key whose default was built
            // from the root path.
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "ADSLDFFilePath", this.LiveDataFeedRetrievalPath);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "LogFileFolder", this.LogFileFolder);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "MaxLogFileSizeMB", this.MessageLogFileSize);
            // Cast to Int32 so the store holds the enum's number, the form LoadConfiguration
            // parses back.
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "MessageLogSetting", (Int32)this.MessageLogLevel);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "MinimumDiskSpace", this.MinimumDiskSpace);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "ADSLDFPGVExclusionList", this.PgvExclusionList);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "PGVInclusionList", this.PgvInclusionList);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "PGVRequestTimeout", this.PgvRequestTimeout);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "PGVStandaloneList", this.PgvStandaloneList);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "LapExcludedQuadSources", this.QuadSourcesExcludedFromLapTrigger);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "RawDataLogging", this.RawDataLogging);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "RawDataRootFolder", this.RawDataRootFolder);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "RecordingEventScript", this.RecordingEventScript);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "RecordOnlyLive", this.RecordOnlyLiveData);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "RecordTelemetryFromStart", this.RecordTelemetryDataFromStart);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "SeparateVtsRecording", this.SeparateVtsRecording);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "AntiWrapTime", this.SequenceNumberAntiWrapTime);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "TelemetryGuardSynchronizationLength", this.TelemetryGuardFilterLength);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "TelemetryGuardTime", this.TelemetryGuardTime);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "TempRecordingDirectory", this.TempDirectoryForRecordingFiles);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "ClearPgvCacheOnStartRec", this.UnloadUnusedPgvsOnStartRecording);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "MemoryBlockSize", this.VirtualMemoryBlockSize);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "WideBandLocalAddress", this.WideBandLocalAddress);
            this.legacyConfigurationService.WriteValue(AdvRecSettings, "WidebandMinLapTime", this.WidebandMinimumLapTime);

            // The wideband minimum lap time is written twice: to the legacy key above and to the
            // SQL Race application setting here. This line uses the backing field, which holds the
            // same value as the property.
            this.sqlRaceConfigurationService.CreateOrUpdateApplicationSetting(PlatformResources.WidebandMinLapTime, this.widebandMinimumLapTime);

            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EnablePreBuildConfig", this.EnablePreBuildConfig);

            // Uses the backing field directly. The trailing false matches the argument given when
            // the default was registered.
            this.ConfigurationService.WriteValue(PlatformResources.SettingsCategoryRecorders, 
                                                 PlatformResources.SettingsSubCategoryRecording, 
                                                 PlatformResources.RecorderConfigLowDiskSpaceThresholdSettingName, 
                                                 this.lowDiskSpaceWarningThreshold,
                                                 false);

            this.ConfigurationService.WriteValue(PlatformResources.SettingsCategoryRecorders, 
                                                 PlatformResources.SettingsSubCategoryRecording, 
                                                 PlatformResources.RecorderConfigLowDiskSpacePollingFrequencySettingName, 
                                                 this.CheckDiskSpacePollingFrequency,
                                                 false);

			// Written under Resources.AtlasAdvRecSettingsPath, the path used for this key in the
			// defaults and in loading.
			this.legacyConfigurationService.WriteValue(Resources.AtlasAdvRecSettingsPath, "EnableLoggingCanData", this.EnableLoggingCanData);

            this.legacyConfigurationService.WriteValue(AdvRecSettings, "EnableFTPDownload", this.EnableFtpDownload);
			
            // Called after every other write in this method.
            this.ConfigurationService.SaveChanges();
        }

        /// <summary>
        /// Called by every property setter. It marks the whole configuration service dirty rather
        /// than tracking which setting changed, so the dirty state is not per setting.
        /// </summary>
        private void SetDirty()
        {
            this.ConfigurationService.MarkAsDirty();
        }
    }
}
