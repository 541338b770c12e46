/*
 * Copies legacy key-value settings, grouped under keys, into an XML tree and writes them back.
 * ExtractSettings makes one element per group and one child per entry. Each child holds the
 * entry's value, with known folders turned into placeholders, as its first attribute and its sub
 * key as its last. ApplySettings reads those two attributes by position and passes each entry to
 * WriteValue. Both methods build exclusion names the same way, so a name excluded on export is
 * also skipped on import.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;
using ZenteRix.Plugins.ConfigurationManagement.Services;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZenteRix.Plugins.ConfigurationManagement.Services
{
    class RegistryConfigurationAgent : ISettingsAgent
    {
        private readonly ILegacyConfigurationService legacyConfigurationService;

        public RegistryConfigurationAgent(ILegacyConfigurationService legacyConfigurationService)
        {
            this.legacyConfigurationService = legacyConfigurationService;
        }

        public string ConfigurationName => SettingConstants.RegistryConfigSection;

        public void ApplySettings(IReadOnlyList<XElement> settingsToApply, IReadOnlyList<string> settingsToExclude)
        {
            foreach (var settingsToAppl in settingsToApply)
            {
                // Group names are compared with spaces put back, matching the RemoveSpaces then
                // PutBackSpaces round trip that ExtractSettings applies to the same key.
                if (!settingsToExclude.Contains(SettingConstants.PutBackSpaces(settingsToAppl.Name.ToString())))
                {
                    foreach (var registrySetting in settingsToAppl.Elements())
                    {
                        // Put the space characters back (only one per word so that we don't double space)
                        string registryKey = SettingConstants.PutBackSpaces(registrySetting.Name.ToString());
                        // The sub key is the last attribute
                        string subKey = registrySetting.Attributes().Last().Value;
                        // The first attribute is Registry_Value, because ExtractSettings adds it
                        // before SubKey.
                        string registryValue = SettingConstants.ConvertSpecialFolderToLocalFolder(registrySetting.Attributes().First().Value);

                        // The exclusion name is the tree's: the stored key and value, placeholder
                        // included, with spaces put back, as ExtractSettings checks it.
                        if (!settingsToExclude.Contains(SettingConstants.PutBackSpaces(SettingConstants.GetValueName(registrySetting.Name.ToString(), registrySetting.Attributes().First().Value))))
                        {
                            legacyConfigurationService.WriteValue(subKey, registryKey, registryValue);
                        }
                    }
                }
            }
        }

        public XElement ExtractSettings(IReadOnlyList<string> settingsToExclude)
        {
            var oldSettings = legacyConfigurationService.GetAllSettings();

            // An entry's exclusion name is built from the placeholder form of its value. For
            // example, key "Log Folder" with a value under MyDocuments gives "Log Folder -
            // ${specialfolder:MyDocuments}\Logs", which is the same text ApplySettings recomputes
            // from the XML before expanding the placeholder.
            return new XElement(ConfigurationName, oldSettings
                .Where(i => !settingsToExclude.Contains(SettingConstants.PutBackSpaces(SettingConstants.RemoveSpaces(i.Key))))
                .Select(i => new XElement(SettingConstants.RemoveSpaces(i.Key),
                    i.Value.Where(r => !settingsToExclude.Contains(SettingConstants.PutBackSpaces(SettingConstants.GetValueName(r.RegistryKey, SettingConstants.ConvertLocalFolderToSpecialFolder(r.RegistryValue))))).Select(r =>
                        new XElement(SettingConstants.RemoveSpaces(r.RegistryKey),
                                new XAttribute("Registry_Value", SettingConstants.ConvertLocalFolderToSpecialFolder(r.RegistryValue)),
                                new XAttribute("SubKey", r.SubKey))))));
        }
    }
}
