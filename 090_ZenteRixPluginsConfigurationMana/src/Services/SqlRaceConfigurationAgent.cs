/*
 * Moves SQL Race application settings between the configuration service and an XML element for
 * export and import. ExtractSettings reads the functions and constants folder paths, a wideband
 * minimum lap time, a resolve-without-app-name flag and the RDA UnlockListSearchPath, writing each
 * as a child with a Value then a Type attribute and paths in special-folder form. ApplySettings
 * reverses this, parsing by Type, converting paths back to local form and refreshing the cached
 * folder properties that the constructor first resolves.
 */
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;
using ZenteRix.Plugins.ConfigurationManagement.Properties;
using ZenteRix.Platform.Properties;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZenteRix.Plugins.ConfigurationManagement.Services
{
    internal class SqlRaceConfigurationAgent : ISqlRaceConfigurationAgent
    {
        /// <summary>
        /// Source and destination of every setting here; application settings and the RDA setting
        /// go through separate calls.
        /// </summary>
        private readonly ISqlRaceConfigurationService sqlRaceConfigurationService;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;

        /// <summary>
        /// Resolves both folder paths once, so the properties hold a snapshot that only
        /// ApplySettings replaces afterwards.
        /// </summary>
        public SqlRaceConfigurationAgent(ISqlRaceConfigurationService sqlRaceConfigurationService, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
        {
            this.sqlRaceConfigurationService = sqlRaceConfigurationService;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;

            string functionsFolderPathSetting;
            if (!sqlRaceConfigurationService.TryGetApplicationSetting<string>(PresentationResources.FunctionsFolderPathSetting, out functionsFolderPathSetting))
            {
                // If functions folder is not set in db, set it to default functions folder path
                functionsFolderPathSetting = this.atlasEnvironmentInfoProvider.FunctionsFolderPath;
            }
            string constantsFolderPathSetting;
            if (!sqlRaceConfigurationService.TryGetApplicationSetting<string>(PresentationResources.ConstantsFolderPathSetting, out constantsFolderPathSetting))
            {
                // If constants folder is not set in db, set it to default constants folder path
                constantsFolderPathSetting = this.atlasEnvironmentInfoProvider.ConstantsFolderPath;
            }

            this.FunctionsFolderSetting = functionsFolderPathSetting;
            this.ConstantsFolderSetting = constantsFolderPathSetting;
        }

        public string FunctionsFolderSetting { get; private set; }
        public string ConstantsFolderSetting { get; private set; }
        public string ConfigurationName
        {
            get
            {
                // Also the name of the root element that ExtractSettings returns.
                return "SQL_Race_Configuration";
            }
        }

        public void ApplySettings(IReadOnlyList<XElement> settingsToApply, IReadOnlyList<string> settingsToExclude)
        {
            foreach (var setting in settingsToApply)
            {
                // Exclusion is by exact element name, so an excluded name skips both the write and
                // the folder-property refresh below.
                if (!settingsToExclude.Contains(setting.Name.ToString()))
                {
                    // This setting is kept in the RDA store rather than the application settings,
                    // mirroring TryGetRDASetting in ExtractSettings; its Type attribute is not
                    // consulted.
                    if (setting.Name.ToString() == "UnlockListSearchPath")
                    {
                        // The value is read through FirstAttribute, which depends on Value being
                        // written before Type, as ExtractSettings does.
                        sqlRaceConfigurationService.CreateOrUpdateRDASetting(setting.Name.ToString(), SettingConstants.ConvertSpecialFolderToLocalFolder(setting.FirstAttribute.Value));
                    }
                    else
                    {
                        // A missing Type attribute makes Attribute return null and this line
                        // throw. Any type other than int or bool, including string, is stored as
                        // text after special-folder conversion.
                        switch (setting.Attribute("Type").Value)
                        {
                            case "int":
                                // int.Parse throws on text that is not an integer, ending the loop
                                // with earlier settings already written.
                                sqlRaceConfigurationService.CreateOrUpdateApplicationSetting(setting.Name.ToString(), int.Parse(setting.FirstAttribute.Value));
                                break;
                            case "bool":
                                // bool.Parse ignores case, so the "true" or "false" that
                                // XAttribute writes for a bool round-trips.
                                sqlRaceConfigurationService.CreateOrUpdateApplicationSetting(setting.Name.ToString(), bool.Parse(setting.FirstAttribute.Value));
                                break;
                            default:
                                sqlRaceConfigurationService.CreateOrUpdateApplicationSetting(setting.Name.ToString(), SettingConstants.ConvertSpecialFolderToLocalFolder(setting.FirstAttribute.Value));
                                break;
                        }
                    }

                    // Keeps the cached property in step with the value just stored, so callers see
                    // the imported folder without a new agent.
                    if (setting.Name.ToString() == PresentationResources.FunctionsFolderPathSetting)
                    {
                        FunctionsFolderSetting = SettingConstants.ConvertSpecialFolderToLocalFolder(setting.FirstAttribute.Value);
                    }
                    if (setting.Name.ToString() == PresentationResources.ConstantsFolderPathSetting)
                    {
                        ConstantsFolderSetting = SettingConstants.ConvertSpecialFolderToLocalFolder(setting.FirstAttribute.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Reads current values from the service rather than the cached properties, so an export
        /// reflects stored settings at call time.
        /// </summary>
        public XElement ExtractSettings(IReadOnlyList<string> settingsToExclude)
        {
            string functionsFolderPath;
            if (!sqlRaceConfigurationService.TryGetApplicationSetting<string>(PresentationResources.FunctionsFolderPathSetting, out functionsFolderPath))
            {
                // If functions folder is not set in db, set it to default functions folder path
                functionsFolderPath = atlasEnvironmentInfoProvider.FunctionsFolderPath;
            }
            string constantsFolderPath;
            if (!sqlRaceConfigurationService.TryGetApplicationSetting<string>(PresentationResources.ConstantsFolderPathSetting, out constantsFolderPath))
            {
                // If constants folder is not set in db, set it to default constants folder path
                constantsFolderPath = atlasEnvironmentInfoProvider.ConstantsFolderPath;
            }
            // The lookup result is ignored here and for the flag below, so whatever the out
            // variable holds after a failed lookup is still exported; unlike the path settings
            // these have no emptiness check.
            int wideBandMinLapTime;
            sqlRaceConfigurationService.TryGetApplicationSetting<int>(PlatformResources.WidebandMinLapTime, out wideBandMinLapTime);
            bool enableResolveWithoutAppNameSetting;
            sqlRaceConfigurationService.TryGetApplicationSetting<bool>(PlatformResources.SqlRaceConfigurationResolveWithoutAppNameEnabled, out enableResolveWithoutAppNameSetting);
            string UnlockListSearchPathSetting;
            sqlRaceConfigurationService.TryGetRDASetting<string>("UnlockListSearchPath", out UnlockListSearchPathSetting);

            // Every element puts Value before Type because ApplySettings reads the value through
            // FirstAttribute; reversing them would make it parse the type name.
            var elements = new List<XElement>();
            // Path settings are skipped when excluded or empty, otherwise written in
            // special-folder form that ApplySettings converts back to a local folder.
            if (!settingsToExclude.Contains(PresentationResources.FunctionsFolderPathSetting) && !string.IsNullOrEmpty(functionsFolderPath))
            {
                elements.Add(new XElement(
                    PresentationResources.FunctionsFolderPathSetting,
                    new XAttribute("Value", SettingConstants.ConvertLocalFolderToSpecialFolder(functionsFolderPath)),
                    new XAttribute("Type", "string")));
            }

            if (!settingsToExclude.Contains(PresentationResources.ConstantsFolderPathSetting) && !string.IsNullOrEmpty(constantsFolderPath))
            {
                elements.Add(new XElement(
                    PresentationResources.ConstantsFolderPathSetting,
                    new XAttribute("Value", SettingConstants.ConvertLocalFolderToSpecialFolder(constantsFolderPath)),
                    new XAttribute("Type", "string")));
            }
            if (!settingsToExclude.Contains(PlatformResources.WidebandMinLapTime))
            {
                elements.Add(new XElement(
                    PlatformResources.WidebandMinLapTime,
                    new XAttribute("Value", wideBandMinLapTime),
                    new XAttribute("Type", "int")));
            }
            if (!settingsToExclude.Contains(PlatformResources.SqlRaceConfigurationResolveWithoutAppNameEnabled))
            {
                elements.Add(new XElement(
                    PlatformResources.SqlRaceConfigurationResolveWithoutAppNameEnabled,
                    new XAttribute("Value", enableResolveWithoutAppNameSetting),
                    new XAttribute("Type", "bool")));
            }
            if (!settingsToExclude.Contains("UnlockListSearchPath") && !string.IsNullOrEmpty(UnlockListSearchPathSetting))
            {
                elements.Add(new XElement(
                    "UnlockListSearchPath",
                    new XAttribute("Value", SettingConstants.ConvertLocalFolderToSpecialFolder(UnlockListSearchPathSetting)),
                    new XAttribute("Type", "string")));
            }

            // Children keep the order they were added in; if every setting is excluded or skipped,
            // the result is an empty SQL_Race_Configuration element.
            return new XElement(ConfigurationName, elements);
        }
    }
}
