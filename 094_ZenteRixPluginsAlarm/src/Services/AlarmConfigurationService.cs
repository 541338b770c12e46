/*
 * Keeps the alarm plugin's settings in memory and mirrors them to the configuration service, all
 * under the "Plugins" section and the Resources.AlarmOptionsMenuName group. The constructor stores
 * its dependencies and calls Initialise, which registers defaults and then runs LoadFromConfig.
 * LoadFromConfig fills the backing fields from stored values and falls back to a default alarm
 * folder when the stored one is missing or not writable. After loading, each property setter
 * ignores a value equal to the current one, writes a changed value straight back to configuration,
 * and for the folder, file, delayed-range and popup settings raises a change event.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.Services
{
	#region AlarmConfigurationService

	internal  sealed class AlarmConfigurationService : IAlarmConfigurationService
	{
		#region Fields

		/// <summary>
		/// Keys under which each setting is stored; changing one means values already saved under
		/// the old key are no longer read.
		/// </summary>
		private const string AlarmFolderLocationConfigName        = "AlarmFolderLocation";
		private const string AlarmFileLocationConfigName          = "AlarmFileLocation";
		private const string LiveAlarmsEnabledConfigName          = "LiveAlarmsEnabled";
		private const string LiveWarningsEnabledConfigName        = "LiveWarningsEnabled";
		private const string LoadSessionAlarmsEnabledConfigName   = "LoadSessionAlarmsEnabled";
		private const string LoadSessionWarningsEnabledConfigName = "LoadSessionWarningsEnabled";
		private const string ManualAlarmsEnabledConfigName        = "ManualAlarmsEnabled";
		private const string ManualWarningsEnabledConfigName      = "ManualWarningsEnabled";
		private const string PopupModeConfigName                  = "PopupWindowMode";
		private const string EvaluationModeConfigName             = "EvaluationModev2";
		private const string DelayedParameterRangeConfigName      = "DelayedParameterRange";
		private const string PluginsConfigName                    = "Plugins";
		/// <summary>
		/// Used when no delayed range is stored or the stored text does not parse as a long.
		/// </summary>
		private const long   DefaultDelayedParameterRange         = 3000000000L;

		private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
		private readonly IConfigurationService	configurationService;
		private readonly PopUpMode				defaultPopupMode;
		private readonly IFileSystemProvider	fileSystemProvider;
		private readonly ILogger				logger;
		private readonly ISignalBus				signalBus;

		/// <summary>
		/// Set once Initialise has finished, so Initialise does its work only the first time it is
		/// called.
		/// </summary>
		public bool IsInitialised;

		private string					alarmFileLocation;
		private string					alarmFolderLocation;
		private long					delayedParameterRange;
		private EvaluationMode			evaluationMode;
		private bool					liveAlarmsEnabled;
		private bool					liveWarningsEnabled;
		private bool					loadSessionAlarmsEnabled;
		private bool					loadSessionWarningsEnabled;
		private bool					manualAlarmsEnabled;
		private bool					manualWarningsEnabled;
		private PopUpMode				popupWindowMode;

		#endregion Fields

		#region Constructor, Destructor
		/// <summary>
		/// Loading runs inside the constructor, so the configuration service and file system
		/// provider must already be usable when this instance is created.
		/// </summary>
		public AlarmConfigurationService(IConfigurationService configurationService, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
										 IFileSystemProvider fileSystemProvider, ILogger logger, ISignalBus signalBus)
		{
			this.configurationService      = configurationService;
			this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
			this.fileSystemProvider        = fileSystemProvider;
			this.logger                    = logger;
			this.signalBus                 = signalBus;

			Initialise();
		}
		#endregion Constructor, Destructor

		#region Properties

		public string AlarmFileLocation
		{
			get { return alarmFileLocation; }
			set
			{
				// An equal value returns here, so no configuration write happens and no event is
				// raised.
				if (alarmFileLocation == value)
					return;

				alarmFileLocation = value;
				SetConfigValue(AlarmFileLocationConfigName, alarmFileLocation);
				// Raised only after the new value has been written, so handlers that read
				// configuration see the new value.
				AlarmFileLocationChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public string AlarmFolderLocation
		{
			get { return alarmFolderLocation; }
			set
			{
				if (alarmFolderLocation == value)
					return;

				alarmFolderLocation = value;
				SetConfigValue(AlarmFolderLocationConfigName, alarmFolderLocation);
				AlarmFolderLocationChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public long DelayedParameterRange
		{
			get { return delayedParameterRange; }
			set
			{
				if (delayedParameterRange == value)
					return;

				delayedParameterRange = value;
				// There is no long overload of SetConfigValue, so the range is stored as text and
				// LoadFromConfig parses it back with long.TryParse.
				SetConfigValue(DelayedParameterRangeConfigName, delayedParameterRange.ToString());
				DelayedParameterRangeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public EvaluationMode EvaluationMode
		{
			get { return evaluationMode; }
			set
			{
				if (evaluationMode == value)
					return;

				evaluationMode = value;

				// Stored as the enum's integer value. Unlike the other settings, no change event
				// is raised here.
				SetConfigValue(EvaluationModeConfigName, (int)evaluationMode);
			}
		}

		public bool LiveAlarmsEnabled
		{
			get { return liveAlarmsEnabled; }
			set
			{
				if (liveAlarmsEnabled == value)
					return;

				liveAlarmsEnabled = value;
				// The six enabled flags write to configuration but raise no event, so listeners
				// must read them when needed.
				SetConfigValue(LiveAlarmsEnabledConfigName, liveAlarmsEnabled);
			}
		}
		public bool LiveWarningsEnabled
		{
			get { return liveWarningsEnabled; }
			set
			{
				if (liveWarningsEnabled == value)
					return;

				liveWarningsEnabled = value;
				SetConfigValue(LiveWarningsEnabledConfigName, liveWarningsEnabled);
			}
		}

		public bool LoadSessionAlarmsEnabled
		{
			get { return loadSessionAlarmsEnabled; }
			set
			{
				if (loadSessionAlarmsEnabled == value)
					return;

				loadSessionAlarmsEnabled = value;
				SetConfigValue(LoadSessionAlarmsEnabledConfigName, loadSessionAlarmsEnabled);
			}
		}

		public bool LoadSessionWarningsEnabled
		{
			get { return loadSessionWarningsEnabled; }
			set
			{
				if (loadSessionWarningsEnabled == value)
					return;

				loadSessionWarningsEnabled = value;
				SetConfigValue(LoadSessionWarningsEnabledConfigName, loadSessionWarningsEnabled);
			}
		}
		public bool ManualAlarmsEnabled
		{
			get { return manualAlarmsEnabled; }
			set
			{
				if (manualAlarmsEnabled == value)
					return;

				manualAlarmsEnabled = value;
				SetConfigValue(ManualAlarmsEnabledConfigName, manualAlarmsEnabled);
			}
		}

		public bool ManualWarningsEnabled
		{
			get { return manualWarningsEnabled; }
			set
			{
				if (manualWarningsEnabled == value)
					return;

				manualWarningsEnabled = value;
				SetConfigValue(ManualWarningsEnabledConfigName, manualWarningsEnabled);
			}
		}

		public PopUpMode PopupWindowMode
		{
			get { return popupWindowMode; }
			set
			{
				if (popupWindowMode == value)
					return;

				popupWindowMode = value;
				SetConfigValue(PopupModeConfigName, (int)popupWindowMode);
				AlarmPopupModeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		#endregion Properties

		#region IAlarmConfigurationService
		public event EventHandler AlarmFileLocationChanged;
		public event EventHandler AlarmFolderLocationChanged;
		public event EventHandler AlarmPopupModeChanged;
		public event EventHandler DelayedParameterRangeChanged;

		public void LoadFromConfig()
		{
			// Goes through the property, so a stored value that differs from the current field is
			// written back and AlarmFolderLocationChanged fires. The cast picks the string
			// overload, because a bare null would fit both overloads.
			AlarmFolderLocation = GetStringConfigValue(AlarmFolderLocationConfigName, (string) null);
			// Null or non-writable folders fail this check.
			if (!IsAlarmFolderSetOk())
			{
				logger.Error("No usable alarms folder : user prompted on status bar.  Running with default");
				signalBus.SendErrorMessage(Resources.StatusBarErrorNoUsableAlarmFolder);
				// Sets the field rather than the property, so the default is used only in memory.
				// The stored value is left unchanged and no folder event fires.
				alarmFolderLocation = GetDefaultAlarmFolderLocation();
			}
			// A missing file location becomes an empty string rather than null.
			alarmFileLocation = GetStringConfigValue(AlarmFileLocationConfigName, string.Empty);
			// Popup and evaluation modes are stored as integers and cast back to their enums.
			popupWindowMode = (PopUpMode) GetIntConfigValue(PopupModeConfigName, (int) defaultPopupMode);
			evaluationMode = (EvaluationMode) GetIntConfigValue(EvaluationModeConfigName, 0);
			// A value such as "abc" fails the parse below, and the range becomes
			// DefaultDelayedParameterRange.
			var delayedParameterRangeStr = GetStringConfigValue(DelayedParameterRangeConfigName, DefaultDelayedParameterRange.ToString());
            if (long.TryParse(delayedParameterRangeStr, out var delayedParameterRangeTmp))
            {
                delayedParameterRange = delayedParameterRangeTmp;
			}
            else
            {
				delayedParameterRange = DefaultDelayedParameterRange;
			}
			EnableOrDisableAlarmsBasedOnConfig();
			
		}

		#endregion IAlarmConfigurationService

		#region Config
		/// <summary>
		/// Each flag defaults to true when nothing is stored, which matches the defaults registered
		/// in RegisterDefaults. Fields are set directly, so nothing is written back.
		/// </summary>
		private void EnableOrDisableAlarmsBasedOnConfig()
		{
			liveAlarmsEnabled = GetBooleanConfigValue(LiveAlarmsEnabledConfigName, true);
			liveWarningsEnabled = GetBooleanConfigValue(LiveWarningsEnabledConfigName, true);
			loadSessionAlarmsEnabled = GetBooleanConfigValue(LoadSessionAlarmsEnabledConfigName, true);
			loadSessionWarningsEnabled = GetBooleanConfigValue(LoadSessionWarningsEnabledConfigName, true);
			manualAlarmsEnabled = GetBooleanConfigValue(ManualAlarmsEnabledConfigName, true);
			manualWarningsEnabled = GetBooleanConfigValue(ManualWarningsEnabledConfigName, true);
		}
		/// <summary>
		/// Reads and writes for every type use the same Plugins / AlarmOptionsMenuName scope. When
		/// the lookup fails, the given default is returned.
		/// </summary>
		private bool GetBooleanConfigValue(string configName, bool defaultValue)
		{
			if (configurationService.TryGetBooleanValue(PluginsConfigName, Resources.AlarmOptionsMenuName, configName, out bool value))
				return value;
			return defaultValue;
		}

		private string GetDefaultAlarmFolderLocation()
		{
			// Built from the environment's documents root and a resource folder name. This path is
			// used both as the registered default and as the fallback when the stored folder is
			// not usable.
			return System.IO.Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, Resources.DefaultAlarmLibraryFolder);
		}

		private int GetIntConfigValue(string configName, int defaultValue)
		{
			if (configurationService.TryGetInt32Value(PluginsConfigName, Resources.AlarmOptionsMenuName, configName, out int value))
				return value;
			return defaultValue;
		}

		private string GetStringConfigValue(string configName, string defaultValue)
		{
			if (configurationService.TryGetStringValue(PluginsConfigName, Resources.AlarmOptionsMenuName, configName, out string value))
				return value;
			return defaultValue;
		}

		/// <summary>
		/// A null result from the string overload counts as missing, so the factory runs only in
		/// that case.
		/// </summary>
		private string GetStringConfigValue(string configName, Func<string> defaultValue)
		{
			var value = GetStringConfigValue(configName, (string) null);
			return value == null ? defaultValue() : value;
		}
		#endregion Config

		#region Action
		private void Initialise()
		{
			if (IsInitialised)
				return;

			// Defaults must be registered before LoadFromConfig reads. Only the folder and the six
			// flags get registered defaults; the other settings rely on the in-code fallbacks in
			// LoadFromConfig.
			RegisterDefaults();
			LoadFromConfig();

			IsInitialised = true;
		}

		private bool IsAlarmFolderSetOk()
		{
			if (alarmFolderLocation == null)
				return false;

			// Whether a folder can be written to is decided entirely by the file system provider.
			return fileSystemProvider.CanWriteToFolder(alarmFolderLocation);
		}

		private void RegisterDefaults()
		{
			configurationService.RegisterDefaultValue(PluginsConfigName, Resources.AlarmOptionsMenuName, AlarmFolderLocationConfigName, GetDefaultAlarmFolderLocation(), false);
			configurationService.RegisterDefaultValue(PluginsConfigName, Resources.AlarmOptionsMenuName, LiveAlarmsEnabledConfigName, true, false);
			configurationService.RegisterDefaultValue(PluginsConfigName, Resources.AlarmOptionsMenuName, LiveWarningsEnabledConfigName, true, false);
			configurationService.RegisterDefaultValue(PluginsConfigName, Resources.AlarmOptionsMenuName, LoadSessionAlarmsEnabledConfigName, true, false);
			configurationService.RegisterDefaultValue(PluginsConfigName, Resources.AlarmOptionsMenuName, LoadSessionWarningsEnabledConfigName, true, false);
			configurationService.RegisterDefaultValue(PluginsConfigName, Resources.AlarmOptionsMenuName, ManualAlarmsEnabledConfigName, true, false);
			configurationService.RegisterDefaultValue(PluginsConfigName, Resources.AlarmOptionsMenuName, ManualWarningsEnabledConfigName, true, false);
		}

		private void SetConfigValue(string configName, string value)
		{
			configurationService.WriteValue(PluginsConfigName, Resources.AlarmOptionsMenuName, configName, value, true);
		}
		private void SetConfigValue(string configName, bool value)
		{
			configurationService.WriteValue(PluginsConfigName, Resources.AlarmOptionsMenuName, configName, value, true);
		}
		private void SetConfigValue(string configName, int value)
		{
			configurationService.WriteValue(PluginsConfigName, Resources.AlarmOptionsMenuName, configName, value, true);
		}
		#endregion Action
	}

	#endregion AlarmConfigurationService
}
