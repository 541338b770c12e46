namespace ZenteRix.Plugins.Alarm.Properties
{
    /// <summary>
    /// Strongly typed access to the strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan is null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZenteRix.Plugins.Alarm.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string A10AlarmFileExtension => ResourceManager.GetString("A10AlarmFileExtension", Culture);

        internal static string AddDefinitionToExternalGroupWarning => ResourceManager.GetString("AddDefinitionToExternalGroupWarning", Culture);

        internal static string AddNewGroupToExternalGroupWarning => ResourceManager.GetString("AddNewGroupToExternalGroupWarning", Culture);

        internal static string AlarmEditorWindowIdentity => ResourceManager.GetString("AlarmEditorWindowIdentity", Culture);

        internal static string AlarmFriendlyName => ResourceManager.GetString("AlarmFriendlyName", Culture);

        internal static string AlarmLoadExceptionDirectoryNotFound => ResourceManager.GetString("AlarmLoadExceptionDirectoryNotFound", Culture);

        internal static string AlarmLoadExceptionFileFoundNoData => ResourceManager.GetString("AlarmLoadExceptionFileFoundNoData", Culture);

        internal static string AlarmLoadExceptionFileNotFound => ResourceManager.GetString("AlarmLoadExceptionFileNotFound", Culture);

        internal static string AlarmOptionsMenuName => ResourceManager.GetString("AlarmOptionsMenuName", Culture);

        internal static string AlarmPopUpActionButtonName => ResourceManager.GetString("AlarmPopUpActionButtonName", Culture);

        internal static string AlarmPopUpCommentPrefix => ResourceManager.GetString("AlarmPopUpCommentPrefix", Culture);

        internal static string AlarmPopUpMessage => ResourceManager.GetString("AlarmPopUpMessage", Culture);

        internal static string AlarmPopUpSuspendedMessage => ResourceManager.GetString("AlarmPopUpSuspendedMessage", Culture);

        internal static string AlarmPropertiesEventIdValidationRuleInvalidHexValue => ResourceManager.GetString("AlarmPropertiesEventIdValidationRuleInvalidHexValue", Culture);

        internal static string AlarmPropertiesWindowIdentity => ResourceManager.GetString("AlarmPropertiesWindowIdentity", Culture);

        internal static string DefaultAlarmLibraryFolder => ResourceManager.GetString("DefaultAlarmLibraryFolder", Culture);

        internal static string DeleteWarningText => ResourceManager.GetString("DeleteWarningText", Culture);

        internal static string GroupFriendlyName => ResourceManager.GetString("GroupFriendlyName", Culture);

        internal static string GroupPropertiesWindowIdentity => ResourceManager.GetString("GroupPropertiesWindowIdentity", Culture);

        internal static string InvalidAlarmFileException => ResourceManager.GetString("InvalidAlarmFileException", Culture);

        internal static string LoadAlarmFailedBecauseAlarmIsAlreadyLoaded => ResourceManager.GetString("LoadAlarmFailedBecauseAlarmIsAlreadyLoaded", Culture);

        internal static string LoadAlarmFailedDueToMissingGroup => ResourceManager.GetString("LoadAlarmFailedDueToMissingGroup", Culture);

        internal static string LoadAlarmGroupFailedBecauseGroupIsAlreadyLoaded => ResourceManager.GetString("LoadAlarmGroupFailedBecauseGroupIsAlreadyLoaded", Culture);

        internal static string LogFileName => ResourceManager.GetString("LogFileName", Culture);

        internal static string MenuItemAlarmEditor => ResourceManager.GetString("MenuItemAlarmEditor", Culture);

        internal static string MenuItemTools => ResourceManager.GetString("MenuItemTools", Culture);

        internal static string OpenAlarmFileLocationFilter => ResourceManager.GetString("OpenAlarmFileLocationFilter", Culture);

        internal static string RaisedEventGroup => ResourceManager.GetString("RaisedEventGroup", Culture);

        internal static string SaveChangesToExternalAlarmDefinitionWarning => ResourceManager.GetString("SaveChangesToExternalAlarmDefinitionWarning", Culture);

        internal static string SaveChangesToExternalAlarmGroupWarning => ResourceManager.GetString("SaveChangesToExternalAlarmGroupWarning", Culture);

        internal static string SettingsAlarmIdentifier => ResourceManager.GetString("SettingsAlarmIdentifier", Culture);

        internal static string SettingsEvaluateForLive => ResourceManager.GetString("SettingsEvaluateForLive", Culture);

        internal static string SettingsEvaluateForLoadSession => ResourceManager.GetString("SettingsEvaluateForLoadSession", Culture);

        internal static string SettingsEvaluateForManual => ResourceManager.GetString("SettingsEvaluateForManual", Culture);

        internal static string SettingsGroupIdentifier => ResourceManager.GetString("SettingsGroupIdentifier", Culture);

        internal static string SettingsPrimary => ResourceManager.GetString("SettingsPrimary", Culture);

        internal static string SettingsShared => ResourceManager.GetString("SettingsShared", Culture);

        internal static string SettingsSource => ResourceManager.GetString("SettingsSource", Culture);

        internal static string ShowAlarmEditor => ResourceManager.GetString("ShowAlarmEditor", Culture);

        internal static string StatusBarErrorNoUsableAlarmFolder => ResourceManager.GetString("StatusBarErrorNoUsableAlarmFolder", Culture);
    }
}
