/*
 * Exports and imports general roaming settings as a three-level XML tree of category, subcategory
 * and setting, and keeps four plugin folder locations in public properties. The constructor fills
 * those properties from the configuration service or from defaults. ApplySettings overwrites them
 * whenever an imported setting carries one of their names, so callers read the properties after
 * applying to learn the imported locations. ExtractSettings drops a fixed set of names at every
 * level through IsExportableRoamingConfigSection. It writes each setting with Value then Type
 * attributes, the order ApplySettings depends on when it parses the value by type.
 */
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Platform.Properties;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;
using ZenteRix.Plugins.ConfigurationManagement.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZenteRix.Plugins.ConfigurationManagement.Services
{
    class RoamingConfigurationAgent : IRoamingConfigurationAgent
    {
        private readonly IConfigurationService configurationService;

        /// <summary>
        /// The one out variable is reused for every lookup; each conditional reads it only when
        /// TryGetStringValue returned true for that lookup.
        /// </summary>
        public RoamingConfigurationAgent(IConfigurationService configurationService, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
        {
            this.configurationService = configurationService;

            // If the configuration does not contain the folder locations, use the default values for certain plugins.
            AlarmsFolderSetting = this.configurationService.TryGetStringValue("Plugins", "Alarms", "AlarmFolderLocation", out string folderLocation) ?
                folderLocation :
                Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, "Alarms");
            // The bit configuration file has no default location, so a missing entry leaves this
            // property as an empty string.
            BitConfigFolderSetting = this.configurationService.TryGetStringValue("Plugins", "Bit Display", "BitConfigurationFile", out folderLocation) ?
                folderLocation :
                string.Empty;
            CircuitsFolderSetting = this.configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocation, out folderLocation) ?
                folderLocation :
                Path.Combine(atlasEnvironmentInfoProvider.DorroTorAppliedTechnologiesRootFolder, "ATLAS 10\\Circuits");
            PCUDashFolderSetting = this.configurationService.TryGetStringValue("Plugins", "PCUDash Display", "RawFilesLocation", out folderLocation) ?
                folderLocation :
                Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, "PCUDash");
        }

        public string ConfigurationName => SettingConstants.RoamingConfigSection;

        public void ApplySettings(IReadOnlyList<XElement> settingsToApply, IReadOnlyList<string> settingsToExclude)
        {
            foreach (var settingsToAppl in settingsToApply)
            {
                // Category and subcategory element names are matched against exclusions with their
                // spaces put back.
                if (!settingsToExclude.Contains(SettingConstants.PutBackSpaces(settingsToAppl.Name.ToString())))
                {
                    foreach (var element in settingsToAppl.Elements())
                    {
                        if (!settingsToExclude.Contains(SettingConstants.PutBackSpaces(element.Name.ToString())))
                        {
                            foreach (var element2 in element.Elements())
                            {
                                // The exclusion name is the tree's: the stored name and value,
                                // placeholder included, with spaces put back.
                                if (!settingsToExclude.Contains(SettingConstants.PutBackSpaces(SettingConstants.GetValueName(element2.Name.ToString(), element2.Attributes().First().Value))))
                                {
                                    // Put the space characters back (only one per word so that we don't double space)
                                    string category = SettingConstants.PutBackSpaces(settingsToAppl.Name.ToString());
                                    string subCategory = SettingConstants.PutBackSpaces(element.Name.ToString());
                                    string element2Name = SettingConstants.PutBackSpaces(element2.Name.ToString());

                                    // The Type attribute is last and the value first, as
                                    // ExtractSettings writes them. A value that does not parse as
                                    // its type throws, which leaves the loops before the
                                    // SaveChanges call is reached.
                                    switch (element2.Attributes().Last().Value)
                                    {
                                        case "int":
                                            configurationService.WriteValue(category, subCategory, element2Name, int.Parse(element2.Attributes().First().Value), false);
                                            break;
                                        case "bool":
                                            configurationService.WriteValue(category, subCategory, element2Name, bool.Parse(element2.Attributes().First().Value), false);
                                            break;
                                        case "double":
                                            // Doubles are parsed with the invariant culture, so
                                            // "0.5" reads the same on any machine; int and bool
                                            // use their default parsing.
                                            configurationService.WriteValue(category, subCategory, element2Name, double.Parse(element2.Attributes().First().Value, CultureInfo.InvariantCulture), false);
                                            break;
                                        default:
                                            // Any other type, strings included, is written as text
                                            // after expanding a leading folder placeholder.
                                            configurationService.WriteValue(category, subCategory, element2Name, SettingConstants.ConvertSpecialFolderToLocalFolder(element2.Attributes().First().Value), false);
                                            break;
                                    }

                                    // These four checks look only at the setting name, whatever
                                    // category or subcategory it came from, and store the first
                                    // attribute exactly as read from the XML.
                                    if (element2Name == "CircuitLocation")
                                    {
                                        CircuitsFolderSetting = element2.Attributes().First().Value;
                                    }

                                    if (element2Name == "BitConfigurationFile")
                                    {
                                        BitConfigFolderSetting = element2.Attributes().First().Value;
                                    }

                                    if (element2Name == "RawFilesLocation")
                                    {
                                        PCUDashFolderSetting = element2.Attributes().First().Value;
                                    }

                                    if (element2Name == "AlarmFolderLocation")
                                    {
                                        AlarmsFolderSetting = element2.Attributes().First().Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Save the changes once they have all been added to the ConfigurationService
            configurationService.SaveChanges();
        }

        public XElement ExtractSettings(IReadOnlyList<string> settingsToExclude)
        {
            // Categories and subcategories are excluded by raw name, and settings by their
            // value-name form. Subcategories and settings are sorted by name, so exports of the
            // same configuration come out in the same order.
            IEnumerable<ICategory> categories = configurationService.EnumerateCategories();

            // We do not want to extract some settings that should not be moved between machines
            return new XElement(ConfigurationName, categories.Where(t => IsExportableRoamingConfigSection(t.Name) && !settingsToExclude.Contains(t.Name))
                .Select(i => new XElement(SettingConstants.RemoveSpaces(i.Name),
                    i.SubCategories.Where(t => IsExportableRoamingConfigSection(t.Name) && !settingsToExclude.Contains(t.Name)).OrderBy(t => t.Name).Select(s =>
                        new XElement(SettingConstants.RemoveSpaces(s.Name), s.Settings.Where(t => IsExportableRoamingConfigSection(t.Name) && !settingsToExclude.Contains(SettingConstants.PutBackSpaces(SettingConstants.GetValueName(t.Name, SettingConstants.ConvertLocalFolderToSpecialFolder(t.Value))))).OrderBy(t => t.Name).Select(c =>
                            new XElement(SettingConstants.RemoveSpaces(c.Name),
                            new XAttribute("Value", SettingConstants.ConvertLocalFolderToSpecialFolder(c.Value)), new XAttribute("Type", c.Type))))))));
        }

        /// <summary>
        /// The same check is applied at category, subcategory and setting level, so a name such as
        /// "History" is left out of the export wherever it appears.
        /// </summary>
        private bool IsExportableRoamingConfigSection(string settingName)
        {
            switch (settingName)
            {
                case SettingConstants.LayoutSettingName:
                case SettingConstants.XAxisMappingSettingName:
                case SettingConstants.HistorySettingName:
                case SettingConstants.RecordingSettingName:
                case SettingConstants.FunctionsSettingName:
                case SettingConstants.SystemMonitorFolderSetting:
                case SettingConstants.ApplicationSettingName:
                case SettingConstants.ParameterBrowserSettingName:
                case SettingConstants.DashboardViewerSettingName:
                    // Any name in this list is never exported; every other name passes.
                    return false;
                default:
                    return true;

            }
        }

        /// <summary>
        /// The four folder properties are set in the constructor and later updated only by
        /// ApplySettings, since their setters are private.
        /// </summary>
        public string AlarmsFolderSetting { get; private set; }

        public string BitConfigFolderSetting { get; private set; }

        public string CircuitsFolderSetting { get; private set; }

        public string PCUDashFolderSetting { get; private set; }
    }
}
