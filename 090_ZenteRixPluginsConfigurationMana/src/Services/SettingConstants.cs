/*
 * Holds shared section, setting and file-source names, plus the string helpers the settings agents
 * use to make exported XML portable and to match exclusions. RemoveSpaces turns a name into a
 * usable XML element name and PutBackSpaces reverses it. GetValueName joins a key and a value into
 * the text matched against exclusion lists. ConvertLocalFolderToSpecialFolder replaces a leading
 * well-known folder path with a ${specialfolder:Name} placeholder on export, and
 * ConvertSpecialFolderToLocalFolder expands it against the current machine's folders on import, so
 * paths follow the importing user's folders.
 */
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using System;

namespace ZenteRix.Plugins.ConfigurationManagement.Services
{
    internal static class SettingConstants
    {
        /// <summary>
        /// Section names use underscores because the agents use them directly as XML element names.
        /// </summary>
        public const string SqlRaceConfigSection = "SQL_Race_Configuration";
        public const string RoamingConfigSection = "Roaming_Configuration";
        /// <summary>
        /// The names below are compared with configuration category, subcategory and setting names,
        /// so they keep their spaces.
        /// </summary>
        public const string LayoutSettingName = "Layout";
        public const string XAxisMappingSettingName = "X Axis Mapping";
        public const string HistorySettingName = "History";
        public const string RecordingSettingName = "Recording";
        public const string SystemMonitorFolderSetting = "System Monitor Folders";
        public const string ApplicationSettingName = "Application";
        public const string ParameterBrowserSettingName = "ParameterBrowser";
        public const string DashboardViewerSettingName = "DashboardViewer";
        public const string FunctionsSettingName = "Functions";
        public const string RegistryConfigSection = "Registry_Configuration";
        public const string RecorderConfigSection = "Recorder_Configuration";
        public const string DatabaseConfigSection = "Database_Connection_Configuration";
        public const string FunctionsFileSource = "Functions";
        public const string ConstantsFileSource = "Constants";
        public const string CircuitsFileSource = "Circuits";
        public const string PCUDashFileSource = "PCUDash";
        public const string AlarmsFileSource = "Alarms";
        public const string BitConfigFileSource = "BitConfig";
        public const string TemporaryImportingFolder = "Importing";

        public const string ConstantsFileName = "default_constants.txt";

        public static string ConvertLocalFolderToSpecialFolder(string setting)
        {
            // Once one folder has been replaced, the string starts with "${", so no later check
            // matches. At most one folder becomes a placeholder, and the order of the checks
            // decides which one.
            if (setting.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), StringComparison.Ordinal))
            {
                // Replace changes every occurrence of the folder path in the string, not only the
                // leading one.
                setting = setting.Replace(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), $"${{specialfolder:{nameof(Environment.SpecialFolder.MyDocuments)}}}");
            }

            if (setting.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.Ordinal))
            {
                setting = setting.Replace(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), $"${{specialfolder:{nameof(Environment.SpecialFolder.ApplicationData)}}}");
            }

            if (setting.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), StringComparison.Ordinal))
            {
                setting = setting.Replace(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"${{specialfolder:{nameof(Environment.SpecialFolder.Desktop)}}}");
            }

            if (setting.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringComparison.Ordinal))
            {
                setting = setting.Replace(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $"${{specialfolder:{nameof(Environment.SpecialFolder.LocalApplicationData)}}}");
            }

            // ProgramFilesX86 is tested before ProgramFiles, so a path under a folder whose path
            // extends the ProgramFiles path gets the longer match instead of a ProgramFiles
            // placeholder followed by leftover text.
            if (setting.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), StringComparison.Ordinal))
            {
                setting = setting.Replace(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), $"${{specialfolder:{nameof(Environment.SpecialFolder.ProgramFilesX86)}}}");
            }

            if (setting.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringComparison.Ordinal))
            {
                setting = setting.Replace(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), $"${{specialfolder:{nameof(Environment.SpecialFolder.ProgramFiles)}}}");
            }

            return setting;
        }

        /// <summary>
        /// Reverses ConvertLocalFolderToSpecialFolder, but only a placeholder at the very start is
        /// expanded. For example, "${specialfolder:Desktop}\a.txt" becomes this user's desktop path
        /// plus "\a.txt". Text with no leading placeholder is returned unchanged.
        /// </summary>
        public static string ConvertSpecialFolderToLocalFolder(string setting)
        {
            // After one expansion the string starts with a real path, so the later checks do not
            // match again.
            if (setting.StartsWith($"${{specialfolder:{nameof(Environment.SpecialFolder.MyDocuments)}}}", StringComparison.Ordinal))
            {
                setting = setting.Replace($"${{specialfolder:{nameof(Environment.SpecialFolder.MyDocuments)}}}", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            }

            if (setting.StartsWith($"${{specialfolder:{nameof(Environment.SpecialFolder.ApplicationData)}}}", StringComparison.Ordinal))
            {
                setting = setting.Replace($"${{specialfolder:{nameof(Environment.SpecialFolder.ApplicationData)}}}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }

            if (setting.StartsWith($"${{specialfolder:{nameof(Environment.SpecialFolder.Desktop)}}}", StringComparison.Ordinal))
            {
                setting = setting.Replace($"${{specialfolder:{nameof(Environment.SpecialFolder.Desktop)}}}", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            }

            if (setting.StartsWith($"${{specialfolder:{nameof(Environment.SpecialFolder.LocalApplicationData)}}}", StringComparison.Ordinal))
            {
                setting = setting.Replace($"${{specialfolder:{nameof(Environment.SpecialFolder.LocalApplicationData)}}}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            }

            if (setting.StartsWith($"${{specialfolder:{nameof(Environment.SpecialFolder.ProgramFilesX86)}}}", StringComparison.Ordinal))
            {
                setting = setting.Replace($"${{specialfolder:{nameof(Environment.SpecialFolder.ProgramFilesX86)}}}", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
            }

            if (setting.StartsWith($"${{specialfolder:{nameof(Environment.SpecialFolder.ProgramFiles)}}}", StringComparison.Ordinal))
            {
                setting = setting.Replace($"${{specialfolder:{nameof(Environment.SpecialFolder.ProgramFiles)}}}", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            }

            return setting;
        }

        /// <summary>
        /// Builds exclusion names. The key loses its spaces here and callers apply PutBackSpaces to
        /// the whole result, so key "X Axis" with value "1" gives "X_Axis - 1" and then "X Axis -
        /// 1".
        /// </summary>
        public static string GetValueName(string key, string firstAttributeValue)
        {
            return RemoveSpaces(key) + " - " + firstAttributeValue;
        }

        public static string PutBackSpaces(string val)
        {
            // TrimStart drops the leading space that comes from the underscore RemoveSpaces adds
            // before a digit: "_10_Hz" becomes " 10 Hz" and then "10 Hz". Every underscore becomes
            // a space, including any the name had before RemoveSpaces.
            return val.Replace("_", " ").TrimStart();
        }

        // For strings that don't accept spaces or start with a number, put an underscore
        public static string RemoveSpaces(string val)
        {
            // Example: "10 Hz" becomes "_10 Hz" here and "_10_Hz" after the Replace. The value
            // must be non-empty, because Char.IsNumber(val, 0) throws ArgumentOutOfRangeException
            // otherwise.
            if (Char.IsNumber(val, 0))
                val = "_" + val;
            return val.Replace(" ", "_");
        }
    }
}
