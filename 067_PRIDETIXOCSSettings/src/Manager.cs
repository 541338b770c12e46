/*
 * Holds one application's settings in memory, builds them from a fixed default table, and keeps
 * them in step with two XML files: a per-user local file and a machine-wide global file.
 * Construction sorts the defaults, writes the local file if it is missing, then applies the local
 * file and then the global file through Setting.Update. Values leave through GetValue. Edits come
 * back from the Options dialog through static events, which each Manager filters by the dialog it
 * opened itself. File watchers on both paths reload when either file changes, push the result into
 * an open dialog and raise the static SettingsUpdated event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using PRIDETIX_OCS_ATLASCORE_INTEROP;
using PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS;
using static PRIDETIX.OCS.Settings.Forms.Options;
using PRIDETIX.OCS.Settings.Forms;
using Path = System.IO.Path;

namespace PRIDETIX.OCS.Settings;

/// <summary>
/// Lookups in GetValue, LoadSettings and the reset handler all use Single on Identifier, so every
/// identifier in Settings must be unique. A duplicate makes GetValue report the setting
/// unavailable, makes LoadSettings flag the file as faulty, and makes the reset handler throw.
/// </summary>
public class Manager
{
	/// <summary>
	/// Folder name placed under both the per-user and the common application data folders by
	/// GetFilePath, GetDefaultSBKFolderPath and GetDefaultRDRFolderPath.
	/// </summary>
	protected const string CompanyName = "Example Telemetry Company";
	/// <summary>
	/// Folder under each application's directory that holds the settings files; SaveSettings also
	/// uses it as the name of the XML root element.
	/// </summary>
	protected const string SettingsFolder = "Settings";
	/// <summary>
	/// Leaf folder of the default path for the ADSRDRFilePath setting, built by
	/// GetDefaultRDRFolderPath.
	/// </summary>
	protected const string RemoteDataRetrievalFolder = "Remote Data Retrieval";

	/// <summary>
	/// Static, so subscribers hear updates from every Manager instance and must use the sender to
	/// tell them apart; all raisers pass the Manager itself, with the FileSystemEventArgs when a
	/// watcher triggered it.
	/// </summary>
	static public event EventHandler<EventArgs> SettingsUpdated;
	/// <summary>
	/// Replaced as a whole by InitialiseSettings and SaveSettings(List), so code that keeps a
	/// reference to an older list does not see later replacements.
	/// </summary>
	protected List<Setting> Settings { get; set; }
	/// <summary>
	/// Chooses the folder and file names in GetFilePath; CreateDefaults adds every default whatever
	/// its value.
	/// </summary>
	protected ApplicationIdentifier ApplicationIdentifier { get; set; }

	/// <summary>
	/// Dialog most recently created by ShowOptionsForm, null until then; the static Options event
	/// handlers compare their sender against it, and the watcher handlers refresh it after a
	/// reload.
	/// </summary>
	private Options optionsForm;
	/// <summary>
	/// Watches only the local settings file: the filter is its file name, so other files in the
	/// same folder raise nothing.
	/// </summary>
	private FileSystemWatcher localFileSystemWatcher;
	/// <summary>
	/// Watches the machine-wide file; a change there reloads only the global source.
	/// </summary>
	private FileSystemWatcher globalFileSystemWatcher;

	/// <summary>
	/// The steps run in a fixed order: defaults must exist before CreateInitialLocalFile saves them
	/// and before either LoadSettings call, whose Single lookups need every identifier present, and
	/// the global file is applied after the local one.
	/// </summary>
	public Manager(ApplicationIdentifier applicationIdentifier)
	{
		// Set application identifier and settings list
		Settings = [];
		ApplicationIdentifier = applicationIdentifier;

		// Set the local file watcher
		Directory.CreateDirectory(Path.GetDirectoryName(GetFilePath(SettingSource.Local)));
		// CreateDirectory on the line above makes sure the watched folder exists, since
		// FileSystemWatcher throws when its path is not an existing directory; CreateDirectory
		// does nothing when the folder is already there.
		localFileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(GetFilePath(SettingSource.Local)), Path.GetFileName(GetFilePath(SettingSource.Local)));
		localFileSystemWatcher.Changed += LocalFileSystemWatcher_Changed;
		// Watching starts before CreateInitialLocalFile writes the file, so that first write can
		// already reach LocalFileSystemWatcher_Changed on a worker thread.
		localFileSystemWatcher.EnableRaisingEvents = true;

		// Set the global file watcher
		Directory.CreateDirectory(Path.GetDirectoryName(GetFilePath(SettingSource.Global)));
		globalFileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(GetFilePath(SettingSource.Global)), Path.GetFileName(GetFilePath(SettingSource.Global)));
		globalFileSystemWatcher.Changed += GlobalFileSystemWatcher_Changed;
		globalFileSystemWatcher.EnableRaisingEvents = true;
		
		// These are static events on Options, so every Manager built adds its own handlers, and
		// each handler acts only on the Options dialog that its own Manager opened.
		Forms.Options.UpdateSettings += OptionsForm_UpdateSettings;
		Forms.Options.ResetSettings += OptionsForm_ResetSettings;
		// Fills Settings with the sorted defaults; every later step relies on them.
		InitialiseSettings();
		// Runs before loading, so a missing local file is written from the default values and then
		// read straight back by the next call.
		CreateInitialLocalFile();
		LoadSettings(SettingSource.Local);
		// Global values are applied second; what that means for a setting present in both files is
		// decided by Setting.Update.
		LoadSettings(SettingSource.Global);
	}

	/// <summary>
	/// Finds the single setting whose Identifier matches and whose current Value has exactly the
	/// runtime type T, and returns it with Available true. Single throws InvalidOperationException
	/// both for no match and for more than one, and either case comes back as default(T) with
	/// Available false. The type test is exact, so a setting whose Value is an int, asked for as
	/// long or object, is reported unavailable.
	/// </summary>
	[SuppressMessage("ReSharper", "TemplateIsNotCompileTimeConstantProblem")]
	public Query<T> GetValue<T>(string identifier)
	{
		try
		{
			return new Query<T>((T)Settings.Single(x => x.Identifier == identifier && x.Value.GetType() == typeof(T)).Value, true);
		}
		catch (InvalidOperationException)
		{
			return new Query<T>(default, false);
		}
	}

	/// <summary>
	/// Builds a new dialog over the live Settings list on each call and stores it in optionsForm
	/// before showing it modally, so the static Options events raised while it is open pass this
	/// Manager's sender check.
	/// </summary>
	public DialogResult ShowOptionsForm()
	{
		optionsForm = new Options(Settings, ApplicationIdentifier);
		return optionsForm.ShowDialog();
	}

	/// <summary>
	/// Builds a full path by inserting prefixes in front of "&lt;app&gt;.settings". For Local, the
	/// user name goes in first and the per-user application data folder before that, giving
	/// "&lt;AppData&gt;\&lt;company&gt;\&lt;app&gt;\Settings\&lt;user&gt;.&lt;app&gt;.settings";
	/// Global gives the same layout under the common application data folder, without the user
	/// name. Developer, or any other value, throws ArgumentException. The constructor calls this
	/// virtual method, so an override runs before a derived constructor's body.
	/// </summary>
	protected virtual string GetFilePath(SettingSource settingSource)
	{
		StringBuilder settingsFile = new StringBuilder($"{ApplicationIdentifier.ToString()}.settings");
		// Starts with a backslash because GetFolderPath returns the folder without a trailing
		// separator.
		string mainApplicationFolder = $@"\{CompanyName}\{ApplicationIdentifier.ToString()}\{SettingsFolder}\";
		switch (settingSource)
		{
			case SettingSource.Local:

				// Each Insert at index 0 goes in front of what is already there, so prefixes are
				// added in reverse order of where they appear.
				settingsFile.Insert(0, $"{Environment.UserName}.");
				settingsFile.Insert(0, $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}{mainApplicationFolder}");
				break;
			case SettingSource.Global:

				settingsFile.Insert(0, $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}{mainApplicationFolder}");
				break;
			default:
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Unexpected state: {0}", settingSource.ToString()));
		}
		return settingsFile.ToString();
	}

	/// <summary>
	/// Same folder layout as the global settings file, under the common application data folder,
	/// but for the given application and ending in a backslash; CreateDefaults uses it as the
	/// default of SettingsFile.
	/// </summary>
	private string GetDefaultSBKFolderPath(ApplicationIdentifier applicationIdentifier)
	{
		return $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\{CompanyName}\\{(applicationIdentifier).ToString()}\\{SettingsFolder}\\".ToString();
	}

	/// <summary>
	/// Per-user folder under the OCS_Analysis application, whatever the current
	/// ApplicationIdentifier is, ending in the remote data retrieval folder and a backslash.
	/// </summary>
	private string GetDefaultRDRFolderPath()
	{
		return $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\{CompanyName}\\{ApplicationIdentifier.OCS_Analysis.ToString()}\\{RemoteDataRetrievalFolder}\\".ToString();
	}

	/// <summary>
	/// Returns a fresh list of every known setting with its default value; where two numbers follow
	/// the default, they are passed to Setting.Create as a minimum and maximum. Each entry names
	/// the application identifier it belongs to, and every entry here uses the Local source and the
	/// general category. The order does not matter, since InitialiseSettings sorts the result, but
	/// each identifier must be unique. Being virtual and called from the constructor, an override
	/// runs before a derived constructor's body.
	/// </summary>
	[SuppressMessage("ReSharper", "JoinDeclarationAndInitializer")]
	protected virtual List<Setting> CreateDefaults()
	{
		var settings = new List<Setting>();

		settings.Add(Setting.Create(Resources.MinimumDiskSpace, 500, 500, int.MaxValue, Resources.MinimumDiskSpaceDescription, Setting.SettingUnit.MB, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RawDataLogging, false, Resources.RawDataLoggingDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RawVTSDataLogging, false, Resources.RawVTSDataLoggingDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetBufferSize, 5, 0, int.MaxValue, Resources.EthernetBufferSizeDescription, Setting.SettingUnit.MB, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CloseRecDlgStopStart, true, Resources.CloseRecDlgStopStartDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.MemoryBlockSize, 5120, 0, int.MaxValue, Resources.MemoryBlockSizeDescription, Setting.SettingUnit.MB, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RecordTelemetryFromStart, false, Resources.RecordTelemetryFromStartDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.MonitorUnitStatusInterval, 1000, 0, int.MaxValue, Resources.MonitorUnitStatusIntervalDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetReceiveTimeout, 500, 0, int.MaxValue, Resources.EthernetReceiveTimeoutDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetSendTimeout, 500, 0, int.MaxValue, Resources.EthernetSendTimeoutDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetRetries, 1, 0, int.MaxValue, Resources.EthernetRetriesDescription, Setting.SettingUnit.Value, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetUploadMsgTimeout, 3, 0, int.MaxValue, Resources.EthernetUploadMsgTimeoutDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetUploadConnectionRetries, 10, 0, int.MaxValue, Resources.EthernetUploadConnectionRetriesDescription, Setting.SettingUnit.Value, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetUploadCfgResponse, false, Resources.EthernetUploadCfgResponseDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ServerConnectionRetryTime, 20000, 0, int.MaxValue, Resources.ServerConnectionRetryTimeDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.OCS_Message_Logger, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.TelemetryGuardTime, 0, 0, int.MaxValue, Resources.TelemetryGuardTimeDescription, Setting.SettingUnit.Value, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.TelemetryGuardSynchronizationLength, 10, 0, int.MaxValue, Resources.TelemetryGuardSynchronizationLengthDescription, Setting.SettingUnit.Value, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ClearPgvCacheOnStartRec, false, Resources.ClearPgvCacheOnStartRecDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.AutoIncrementRunNumber, false, Resources.AutoIncrementRunNumberDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		// The default is an enum value, and SaveSettings writes it through ToString, so the file
		// holds the member name, such as Normal.
		settings.Add(Setting.Create(Resources.MessageLogSetting, CTManagedMessageLog.Detail.Normal, Resources.MessageLogSettingDescription, Setting.SettingUnit.Select, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.MaxLogFileSizeMB, 5, 0, int.MaxValue, Resources.MaxLogFileSizeMBDescription, Setting.SettingUnit.MB, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RawDataRootFolder, string.Empty, Resources.RawDataRootFolderDescription, Setting.SettingUnit.SingleFolderPath, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));

		settings.Add(Setting.Create(Resources.WideBandDataServers, string.Empty, Resources.WideBandDataServersDescription, Setting.SettingUnit.Value, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.WideBandLocalAddress, "Any", Resources.WideBandLocalAddressDescription, Setting.SettingUnit.IPAddress, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.WideBandBufferSize, 20, 20, int.MaxValue, Resources.WideBandBufferSizeDescription, Setting.SettingUnit.MB, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.WideBandRetryMode, false, Resources.WideBandRetryModeDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.WidebandMinLapTime, 10, 1, 120, Resources.WidebandMinLapTimeDescription, Setting.SettingUnit.Seconds, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RecordOnlyLive, false, Resources.RecordOnlyLiveDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ServerAutoRefreshFreq, 2000, 0, int.MaxValue, Resources.ServerAutoRefreshFreqDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ServerAutoRefreshReplyTimeout, 100, 0, int.MaxValue, Resources.ServerAutoRefreshReplyTimeoutDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.SearchForServersTimeout, 3000, 0, int.MaxValue, Resources.SearchForServersTimeoutDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.UnloadSessionOnStartRec, false, Resources.UnloadSessionOnStartRecDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ServerReplyTimeout, 3000, 0, int.MaxValue, Resources.ServerReplyTimeoutDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.SaveClientConfigFile, false, Resources.SaveClientConfigFileDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EnableAddFixedParameters, true, Resources.EnableAddFixedParametersDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.UseOnlyHighestRateChannel, false, Resources.UseOnlyHighestRateChannelDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EnableAbortSavedParamsDlg, true, Resources.EnableAbortSavedParamsDlgDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.SetupRecordersFromRegistry, false, Resources.SetupRecordersFromRegistryDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CustomQuadBufferSizeQuads, 100000, 0, int.MaxValue, Resources.CustomQuadBufferSizeQuadsDescription, Setting.SettingUnit.Numeric, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CustomQuadDecoderload, false, Resources.CustomQuadDecoderloadDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CustomQuadDecoderUnload, false, Resources.CustomQuadDecoderUnloadDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.TempRecordingDirectory, string.Empty, Resources.TempRecordingDirectoryDescription, Setting.SettingUnit.SingleFolderPath, ApplicationIdentifier.Base_System, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.GenericRecorderMaxQuadsInGroup, 10, 0, int.MaxValue, Resources.GenericRecorderMaxQuadsInGroupDescription, Setting.SettingUnit.Numeric, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RegenerateMergedOnStop, false, Resources.RegenerateMergedOnStopDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.Base_Server, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.LiveTelemTimeout, 50, 0, int.MaxValue, Resources.LiveTelemTimeoutDescription, Setting.SettingUnit.Seconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CBTStatusTimeout, 0, 0, int.MaxValue, Resources.CBTStatusTimeoutDescription, Setting.SettingUnit.Seconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.SessionTimeout, 0, 0, int.MaxValue, Resources.SessionTimeoutDescription, Setting.SettingUnit.Seconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ShowRecordErrors, false, Resources.ShowRecordErrorsDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.ATLAS_Installation_Management, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.PERF_DATA_REG_VALUE, false, Resources.PERF_DATA_REG_VALUEDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		// Default is built at run time from the common application data folder for OCS_Analysis.
		settings.Add(Setting.Create(Resources.SettingsFile, GetDefaultSBKFolderPath(ApplicationIdentifier.OCS_Analysis), Resources.SettingsFileDescription, Setting.SettingUnit.SingleFilePath, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetMaximumMissingRequestLimit, 1472, 0, int.MaxValue, Resources.EthernetMaximumMissingRequestLimitDescription, Setting.SettingUnit.Numeric, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EthernetMinimumMissingRequestLimit, 512, 0, int.MaxValue, Resources.EthernetMinimumMissingRequestLimitDescription, Setting.SettingUnit.Numeric, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.EnableMissingDataUpload, true, Resources.EnableMissingDataUploadDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.TelemetryGuardQuadRange, 0, 0, int.MaxValue, Resources.TelemetryGuardQuadRangeDescription, Setting.SettingUnit.Seconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.HandshakeMessageTimeout, 200, 0, int.MaxValue, Resources.HandshakeMessageTimeoutDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.HandshakeMessageQueueLength, 2, 0, int.MaxValue, Resources.HandshakeMessageQueueLengthDescription, Setting.SettingUnit.Numeric, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.HandshakeMessageTimeoutMin, 100, 0, int.MaxValue, Resources.HandshakeMessageTimeoutMinDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.HandshakeMessageSize, 640, 0, int.MaxValue, Resources.HandshakeMessageSizeDescription, Setting.SettingUnit.Numeric, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CoverageMinimumPercentage, 98.0f, 0f, 100f, Resources.CoverageMinimumPercentageDescription, Setting.SettingUnit.Numeric, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CoverageTimeout, 60, 0, int.MaxValue, Resources.CoverageTimeoutDescription, Setting.SettingUnit.Seconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CoverageCursorSpanPercentage, 50.0f, 0f, 100f, Resources.CoverageCursorSpanPercentageDescription, Setting.SettingUnit.Numeric, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.CoverageExcludedQuadSources, "7", Resources.CoverageExcludedQuadSourcesDescription, Setting.SettingUnit.CommaSeperated, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.PlotCoveragePercentage, false, Resources.PlotCoveragePercentageDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.WireLinkUpLoadStatusBroadcast, true, Resources.WireLinkUpLoadStatusBroadcastDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.WireLinkMulicastControl, true, Resources.WireLinkMulicastControlDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.TelemetryStreams, string.Empty, Resources.TelemetryStreamsDescription, Setting.SettingUnit.CommaSeperated, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ExcludeOffloadStreams, string.Empty, Resources.ExcludeOffloadStreamsDescription, Setting.SettingUnit.CommaSeperated, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.TimeInHoursToDeleteConfig, 0, 0, int.MaxValue, Resources.TimeInHoursToDeleteConfigDescription, Setting.SettingUnit.Hours, ApplicationIdentifier.ATLAS_Installation_Management, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.AutomaticMulticastAddress, false, Resources.AutomaticMulticastAddressDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.ATLAS_Installation_Management, SettingSource.Local, Resources.CategoryGeneral));
		// Default is the per-user remote data retrieval folder from GetDefaultRDRFolderPath.
		settings.Add(Setting.Create(Resources.ADSRDRFilePath, GetDefaultRDRFolderPath(), Resources.ADSRDRFilePathDescription, Setting.SettingUnit.SingleFilePath, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ADSRDREnable, false, Resources.ADSRDREnableDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		// The only numeric entry in this table created without a minimum and maximum.
		settings.Add(Setting.Create(Resources.TransmissionTimeslice, 10,  Resources.TransmissionTimesliceDescription, Setting.SettingUnit.Milliseconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.ADSAutoDeletePartialSSN, true, Resources.ADSAutoDeletePartialSSNDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.DelayWirelinkUpload, 0, 0, int.MaxValue, Resources.DelayWirelinkUploadDescription, Setting.SettingUnit.Seconds, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RDSWriteToLogFile, true, Resources.RDSWriteToLogFileDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.OCS_Analysis, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RecoverySystemActive, false, Resources.RecoverySystemActiveDescription, Setting.SettingUnit.TrueFalse, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		settings.Add(Setting.Create(Resources.RecoverySystemInterval, 10, 10, int.MaxValue, Resources.RecoverySystemIntervalDescription, Setting.SettingUnit.Seconds, ApplicationIdentifier.All, SettingSource.Local, Resources.CategoryGeneral));
		return settings;
	}

	/// <summary>
	/// Empties the current list, swaps in the defaults and sorts them by Identifier with the
	/// default string comparer, so a file first written by SaveSettings lists the settings in that
	/// order. Clear affects only the list object held before the swap.
	/// </summary>
	[SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
	private void InitialiseSettings()
	{
		Settings.Clear();
		Settings = CreateDefaults();
		Settings = Settings.OrderBy(setting => setting.Identifier).ToList();
	}

	/// <summary>
	/// Writes the local file only when it does not exist yet, so an existing file and its values
	/// are left alone until LoadSettings reads it.
	/// </summary>
	private void CreateInitialLocalFile()
	{
		if (!File.Exists(GetFilePath(SettingSource.Local)))
		{
			SaveSettings();
		}
	}

	/// <summary>
	/// Reads the file for the given source, if it exists, and passes each Setting element's Name
	/// and Value attributes to Setting.Update along with the source; a missing file changes
	/// nothing. A name with no matching setting, or a value rejected with ValidateSettingException,
	/// only sets a flag: the loop goes on, later entries are still applied, and one message box is
	/// shown after the reader is closed. Other exceptions, such as from malformed XML, leave the
	/// method; the constructor passes them on, and the watcher handlers swallow them.
	/// </summary>
	private void LoadSettings(SettingSource settingSource)
	{
		string filePath = GetFilePath(settingSource);
		if (File.Exists(filePath))
		{
			// Shared for writing, so that a save racing the watcher's reload is not refused.
			XmlTextReader r = new XmlTextReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
			// A null resolver stops the reader from fetching external resources, such as DTDs,
			// that the file refers to.
			r.XmlResolver = null;
			bool abortLoading = false;
			while (r.Read())
			{
				if (r.NodeType == XmlNodeType.Element)
				{
					// Elements with other names, including the root, are skipped, and only
					// attributes are read, so element content is ignored.
					if (r.Name == "Setting")
					{
						// If an attribute is absent, MoveToAttribute returns false and the reader
						// stays where it was, so the Value read next does not come from that
						// attribute.
						r.MoveToAttribute("Name");
						string name = r.Value;
						r.MoveToAttribute("Value");
						string value = r.Value;
						try
						{
							// Matching is on the exact identifier string; a file entry whose Name
							// matches no default raises InvalidOperationException here.
							Settings.Single(x => x.Identifier == name).Update(value, settingSource);
						}
						catch (InvalidOperationException)
						{
							abortLoading = true;
						}
						catch (Setting.ValidateSettingException)
						{
							abortLoading = true;
						}
					}
				}
			}
			r.Close();

			// Shown once per file however many entries failed, from whichever caller ran the load:
			// the constructor or a watcher handler.
			if (abortLoading)
			{
				MessageBox.Show("At least one error occurred reading the settings file, please see the log file for further information", "Settings file error", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}

	/// <summary>
	/// Rewrites the local file in two passes: first an XmlTextWriter replaces it with an empty root
	/// element, then XmlDocument loads that file, appends one Setting element per available setting
	/// and saves over it. Only the local path is ever written. Each value is stored as its ToString
	/// text, for example False for a bool or 500 for an int, and LoadSettings hands that text back
	/// to Setting.Update. Both writes are file changes the local watcher can report.
	/// </summary>
	private void SaveSettings()
	{
		string filePath = GetFilePath(SettingSource.Local);

		// Empty the local file
		XmlDocument xmldoc = new XmlDocument();
		XmlTextWriter xmlWriter = new XmlTextWriter(filePath, Encoding.UTF8)
		{
			Formatting = Formatting.Indented
		};
		// Closing the writer also closes the still-open root element, leaving a document that
		// XmlDocument.Load can parse.
		xmlWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
		xmlWriter.WriteStartElement(SettingsFolder);
		xmlWriter.Close();
		xmldoc.Load(filePath);
		XmlNode stack = xmldoc.DocumentElement;

		// Overwrite the file with the settings
		foreach (Setting setting in AvailableSettings())
		{
			XmlElement e = xmldoc.CreateElement("Setting");
			e.SetAttribute("Name", setting.Identifier);
			e.SetAttribute("Value", setting.Value.ToString());
			stack.AppendChild(e);
		}

		xmldoc.Save(filePath);
	}

	/// <summary>
	/// Takes the dialog's list as the new Settings, writes it to the local file and then raises
	/// SettingsUpdated with this Manager as sender. The file write can also set off
	/// LocalFileSystemWatcher_Changed, which reloads and raises SettingsUpdated again, so
	/// subscribers may hear about one save more than once.
	/// </summary>
	private void SaveSettings(List<Setting> settings)
	{
		Settings = settings;
		SaveSettings();
		SettingsUpdated(this, new EventArgs());
	}

	/// <summary>
	/// Builds a new list on each call, in the order of Settings.
	/// </summary>
	private List<Setting> AvailableSettings()
	{
		return Settings.Where(setting => setting.Available).ToList();
	}

	/// <summary>
	/// Saves the dialog's settings only when the sender is the dialog this Manager opened; while
	/// optionsForm is still null, no non-null sender can match.
	/// </summary>
	private void OptionsForm_UpdateSettings(object sender, SettingsEventArgs e)
	{
		if (sender != optionsForm)
		{
			return;
		}
		SaveSettings(e.Settings);
	}

	/// <summary>
	/// After the sender check and a Yes answer, resets every setting whose identifier appears in
	/// the dialog's list. It then re-reads the global file so its values go back through
	/// Setting.Update, and hands the result to the dialog. This handler does not call SaveSettings,
	/// so the local file keeps its old values until the dialog later raises UpdateSettings. An
	/// identifier in e.Settings that Settings lacks makes Single throw out of this handler.
	/// </summary>
	private void OptionsForm_ResetSettings(object sender, SettingsEventArgs e)
	{
		if (sender != optionsForm)
		{
			return;
		}
		if (MessageBox.Show("Are you sure you want to reset the settings back to their default values?", "Default local settings", MessageBoxButtons.YesNo) == DialogResult.Yes)
		{
			foreach (Setting setting in e.Settings)
			{
				Settings.Single(x => x.Identifier == setting.Identifier).Reset();
			}
			// Only the global source is reloaded; the local file is not read again here.
			LoadSettings(SettingSource.Global);

			// optionsForm is set only once ShowOptionsForm has run for this Manager.
			optionsForm?.SetSettings(Settings);
		}
	}

	/// <summary>
	/// Raised on a worker thread each time the global file changes, because no SynchronizingObject
	/// is set. It reloads only the global source, refreshes an open dialog and raises
	/// SettingsUpdated with the FileSystemEventArgs.
	/// </summary>
	private void GlobalFileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
	{
		// Any exception, such as from reading a file that is still being written, ends the handler
		// before SettingsUpdated is raised; settings updated before the throw keep their new
		// values.
		try
		{
			LoadSettings(SettingSource.Global);

			if (optionsForm != null)
			{
				optionsForm.SetSettings(Settings);
			}

			SettingsUpdated(this, e);
		}
		catch (Exception)
		{
			// Ignore exceptions of this type as local settings are probably up to date with global ones
		}
	}

	/// <summary>
	/// Reloads local then global, the same order as the constructor, so global values go through
	/// Setting.Update after the local ones. Saves made by this Manager land here too, since
	/// SaveSettings writes the watched file.
	/// </summary>
	private void LocalFileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
	{
		// A throw from either reload skips the dialog refresh and the event; a throw from the
		// global reload comes after the local values are already applied.
		try
		{
			LoadSettings(SettingSource.Local);
			LoadSettings(SettingSource.Global);

			if (optionsForm != null)
			{
				optionsForm.SetSettings(Settings);
			}

			SettingsUpdated(this, e);
		}
		catch (Exception)
		{
			// Ignore exceptions of this type as local settings are probably up to date with global ones
		}
	}

	/// <summary>
	/// Result of GetValue: when Available is false, Value is default(T), so a missing int setting
	/// reads as 0 and callers must check Available before trusting Value.
	/// </summary>
	public struct Query<T>
	{
		public T Value;
		public bool Available;

		public Query(T value, bool available)
		{
			Available = available;
			Value = value;
		}
	}


	/// <summary>
	/// Tells Setting.Update which file a value came from; GetFilePath maps only Local and Global to
	/// a path.
	/// </summary>
	public enum SettingSource
	{
		Local,
		Global,
		/// <summary>
		/// Has no path in GetFilePath, which throws for it, and is never loaded by this class.
		/// </summary>
		Developer
	}
}
