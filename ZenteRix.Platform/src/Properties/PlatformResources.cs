using System.Globalization;
using System.Resources;

namespace ZenteRix.Platform.Properties
{
    /// <summary>
    /// The platform's shared strings (configuration category, sub-category and setting names, messages),
    /// read from PlatformResources.resx.
    /// </summary>
    public static class PlatformResources
    {
        /// <summary>
        /// Created on first use. The name must match the namespace and file of
        /// PlatformResources.resx, or no string is found.
        /// </summary>
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("ZenteRix.Platform.Properties.PlatformResources", typeof(PlatformResources).Assembly);

        /// <summary>
        /// When null, each lookup uses the current UI culture. Setting it forces one language for
        /// all later reads.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each property looks its string up on every read, so a change to Culture applies from the
        /// next read. The property name is the resource key, so renaming one means renaming the
        /// other. A key missing from the resources reads as null.
        /// </summary>
        public static string ConfigurationCategoryGeneral => ResourceManager.GetString("ConfigurationCategoryGeneral", Culture);

        public static string ConfigurationAutoFitLaps => ResourceManager.GetString("ConfigurationAutoFitLaps", Culture);

        public static string ConfigurationAutoFitLimit => ResourceManager.GetString("ConfigurationAutoFitLimit", Culture);

        public static string ConfigurationSnapshotsDirectoryParameter => ResourceManager.GetString("ConfigurationSnapshotsDirectoryParameter", Culture);

        public static string SummaryDisplay => ResourceManager.GetString("SummaryDisplay", Culture);

        public static string ConfigurationCircuitsGain => ResourceManager.GetString("ConfigurationCircuitsGain", Culture);

        public static string ConfigurationCircuitsOffset => ResourceManager.GetString("ConfigurationCircuitsOffset", Culture);

        public static string ConfigurationCircuitsRotation => ResourceManager.GetString("ConfigurationCircuitsRotation", Culture);

        public static string ConfigurationCircuitsShape => ResourceManager.GetString("ConfigurationCircuitsShape", Culture);

        public static string ConfigurationInvertCircuit => ResourceManager.GetString("ConfigurationInvertCircuit", Culture);

        public static string LegacyCircuitDialogFilter => ResourceManager.GetString("LegacyCircuitDialogFilter", Culture);

        public static string ConfigurationCategoryPlugins => ResourceManager.GetString("ConfigurationCategoryPlugins", Culture);

        public static string ConfigurationSubCategoryF1Timeline => ResourceManager.GetString("ConfigurationSubCategoryF1Timeline", Culture);

        public static string ConfigurationCircuitsLocationParameter => ResourceManager.GetString("ConfigurationCircuitsLocationParameter", Culture);

        public static string ConfigurationGlobalCircuit => ResourceManager.GetString("ConfigurationGlobalCircuit", Culture);

        public static string ConfigurationCircuitsEosParameter => ResourceManager.GetString("ConfigurationCircuitsEosParameter", Culture);

        public static string InitialiseCircuitInvalidPath => ResourceManager.GetString("InitialiseCircuitInvalidPath", Culture);

        public static string LegacyCircuitFileExtension => ResourceManager.GetString("LegacyCircuitFileExtension", Culture);

        public static string LegacySegmentFileExtension => ResourceManager.GetString("LegacySegmentFileExtension", Culture);

        public static string LoadLegacyServiceFailedToLoadCircuit => ResourceManager.GetString("LoadLegacyServiceFailedToLoadCircuit", Culture);

        public static string LoadLegacyServiceFailedToReadCircuit => ResourceManager.GetString("LoadLegacyServiceFailedToReadCircuit", Culture);

        public static string LoadLegacyServiceInvalidHeader => ResourceManager.GetString("LoadLegacyServiceInvalidHeader", Culture);

        public static string LoadLegacyServiceInvalidHeaderCircuitDistance => ResourceManager.GetString("LoadLegacyServiceInvalidHeaderCircuitDistance", Culture);

        public static string LoadLegacyServiceInvalidHeaderDataPoints => ResourceManager.GetString("LoadLegacyServiceInvalidHeaderDataPoints", Culture);

        public static string LoadLegacyServiceInvalidHeaderSegmentsOrSectors => ResourceManager.GetString("LoadLegacyServiceInvalidHeaderSegmentsOrSectors", Culture);

        public static string LoadLegacyServiceInvalidLineCount => ResourceManager.GetString("LoadLegacyServiceInvalidLineCount", Culture);

        public static string SettingsCategoryParameterBrowser => ResourceManager.GetString("SettingsCategoryParameterBrowser", Culture);

        public static string SettingsSubCategoryGeneral => ResourceManager.GetString("SettingsSubCategoryGeneral", Culture);

        public static string SettingShowSlowRowParameters => ResourceManager.GetString("SettingShowSlowRowParameters", Culture);

        public static string SettingShowVirtualParameters => ResourceManager.GetString("SettingShowVirtualParameters", Culture);

        public static string SettingShowFunctions => ResourceManager.GetString("SettingShowFunctions", Culture);

        public static string SettingShowUnassignedGroup => ResourceManager.GetString("SettingShowUnassignedGroup", Culture);

        public static string ParameterGroupIdentifierAllGroups => ResourceManager.GetString("ParameterGroupIdentifierAllGroups", Culture);

        public static string ParameterGroupIdentifierUnassigned => ResourceManager.GetString("ParameterGroupIdentifierUnassigned", Culture);

        public static string SaveFileDialogFilter => ResourceManager.GetString("SaveFileDialogFilter", Culture);

        public static string ConfigurationGeneral => ResourceManager.GetString("ConfigurationGeneral", Culture);

        public static string ConfigurationSubCategoryCrashReports => ResourceManager.GetString("ConfigurationSubCategoryCrashReports", Culture);

        public static string ConfigurationCrashReportsFolderPath => ResourceManager.GetString("ConfigurationCrashReportsFolderPath", Culture);

        public static string ConfigurationCrashReportsLimit => ResourceManager.GetString("ConfigurationCrashReportsLimit", Culture);

        public static string ConfigurationCrashReportsWatchdogTcpPort => ResourceManager.GetString("ConfigurationCrashReportsWatchdogTcpPort", Culture);

        public static string ConfigurationDiagnostics => ResourceManager.GetString("ConfigurationDiagnostics", Culture);

        public static string ConfigurationLogging => ResourceManager.GetString("ConfigurationLogging", Culture);

        public static string ConfigurationLogFolderPath => ResourceManager.GetString("ConfigurationLogFolderPath", Culture);

        public static string ConfigurationSubCategoryAutomationService => ResourceManager.GetString("ConfigurationSubCategoryAutomationService", Culture);

        public static string ConfigurationTcpPortNumber => ResourceManager.GetString("ConfigurationTcpPortNumber", Culture);

        public static string ConfigurationHttpPortNumber => ResourceManager.GetString("ConfigurationHttpPortNumber", Culture);

        public static string ConfigurationWorkbook => ResourceManager.GetString("ConfigurationWorkbook", Culture);

        public static string ConfigurationRecorderLocation => ResourceManager.GetString("ConfigurationRecorderLocation", Culture);

        public static string CrashReportsWarningMessage => ResourceManager.GetString("CrashReportsWarningMessage", Culture);

        public static string CircuitDisplay => ResourceManager.GetString("CircuitDisplay", Culture);

        public static string ConfigurationCircuitsLocation => ResourceManager.GetString("ConfigurationCircuitsLocation", Culture);

        public static string WidebandMinLapTime => ResourceManager.GetString("WidebandMinLapTime", Culture);

        public static string SqlRaceConfigurationResolveWithoutAppNameEnabled => ResourceManager.GetString("SqlRaceConfigurationResolveWithoutAppNameEnabled", Culture);

        public static string CopyToClipboardErrorText => ResourceManager.GetString("CopyToClipboardErrorText", Culture);

        public static string SettingsCategoryRecorders => ResourceManager.GetString("SettingsCategoryRecorders", Culture);

        public static string SettingsSubCategoryRecording => ResourceManager.GetString("SettingsSubCategoryRecording", Culture);

        public static string RecorderConfigLowDiskSpaceThresholdSettingName => ResourceManager.GetString("RecorderConfigLowDiskSpaceThresholdSettingName", Culture);

        public static string RecorderConfigLowDiskSpacePollingFrequencySettingName => ResourceManager.GetString("RecorderConfigLowDiskSpacePollingFrequencySettingName", Culture);
    }
}
