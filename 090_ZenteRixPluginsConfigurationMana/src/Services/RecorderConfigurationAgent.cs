/*
 * Moves recorder instance settings between the configuration service and an XML tree.
 * ExtractSettings walks the categories other than the layout and indexing ones, keeps only
 * subcategories named Recorders that hold multi-instance settings, and writes one Recorder element
 * per instance that has details. Each detail becomes a child with a Value attribute, each instance
 * is identified by Name, InstanceGuid and MultiInstanceGuid attributes, and the subcategory
 * element carries its owning CategoryName. ApplySettings reads that same shape back, writes each
 * detail as an instance value and then saves, so it depends on the names and attribute order
 * ExtractSettings produces.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;
using ZenteRix.Plugins.ConfigurationManagement.Services;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZenteRix.Plugins.ConfigurationManagement.Services
{
    class RecorderConfigurationAgent : ISettingsAgent
    {
        private readonly IConfigurationService configurationService;


        public RecorderConfigurationAgent(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        public string ConfigurationName => SettingConstants.RecorderConfigSection;

        public void ApplySettings(IReadOnlyList<XElement> settingsToApply, IReadOnlyList<string> settingsToExclude)
        {
            // Recorder configuration does not have the same settings, and it does not have any category more levels
            foreach (var settingsToAppl in settingsToApply)
            {
                // A whole subcategory is skipped when its stored element name, underscores kept,
                // is in the exclusion list.
                if (!settingsToExclude.Contains(settingsToAppl.Name.ToString()))
                {
                    foreach (var element in settingsToAppl.Elements())
                    {
                        // The Recorder element's first attribute is Name, because ExtractSettings
                        // adds it before the guids. An instance whose Name attribute is
                        // "Main_Recorder" is therefore excluded by "Recorder - Main Recorder".
                        if (!settingsToExclude.Contains(element.Name?.ToString() + " - " + SettingConstants.PutBackSpaces(element.FirstAttribute.Value)))
                        {
                            foreach (var element2 in element.Elements())
                            {
                                // Single details are excluded by their stored element name,
                                // without putting spaces back.
                                if (!settingsToExclude.Contains(element2.Name.ToString()))
                                {
                                    // Put the space characters back (only one per word so that we don't double space)
                                    string category1 = SettingConstants.PutBackSpaces(settingsToAppl.Attribute("CategoryName").Value);
                                    string subCategory1 = SettingConstants.PutBackSpaces(settingsToAppl.Name.ToString());
                                    string multiInstanceGuid1 = SettingConstants.PutBackSpaces(element.Attribute("MultiInstanceGuid").Value);
                                    string instanceGuid1 = SettingConstants.PutBackSpaces(element.Attribute("InstanceGuid").Value);
                                    string element2Name1 = SettingConstants.PutBackSpaces(element2.Name.ToString());
                                    // Each detail element carries only its Value attribute, so the
                                    // first attribute is the value. A folder placeholder at its
                                    // start is expanded to this machine's folder.
                                    string settingValue1 = SettingConstants.ConvertSpecialFolderToLocalFolder(element2.Attributes().First().Value);

                                    // Category, subcategory, both guids and the detail name
                                    // together address one value of one recorder instance.
                                    configurationService.WriteInstanceValue(category1, subCategory1, multiInstanceGuid1,
                                        instanceGuid1, element2Name1, settingValue1, true);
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
            IEnumerable<ICategory> categories = configurationService.EnumerateCategories();

            // XElement flattens the nested sequences, so a category with no Recorders subcategory
            // contributes nothing. SessionDetails is left out of the children. First(d => d.Key ==
            // "Name") throws if an instance with details has no Name detail.
            return new XElement(ConfigurationName, categories
                .Where(t => t.Name != SettingConstants.LayoutSettingName &&
                   t.Name != "Indexing" && !settingsToExclude.Contains(t.Name))
                .Select(i => i.SubCategories
                            .Where(t => t.MultiInstanceSettings.Any() && t.Name == "Recorders" && !settingsToExclude.Contains(t.Name))
                            .Select(s => new XElement(SettingConstants.RemoveSpaces(s.Name),
                            s.MultiInstanceSettings
                                .Where(t => !settingsToExclude.Contains(t.Name))
                                .Select(c => c.InstanceSettings
                                            .Where(m => m.Details.Any())
                                            .Select(m => new XElement("Recorder",
                                                    m.Details.Where(r => r.Key != "SessionDetails")
                                                        .Select(d => new XElement(SettingConstants.RemoveSpaces(d.Key), new XAttribute("Value", SettingConstants.ConvertLocalFolderToSpecialFolder(d.Value)))),
                                                    new XAttribute("Name", SettingConstants.RemoveSpaces(m.Details.First(d => d.Key == "Name").Value)),
                                                    new XAttribute("InstanceGuid", m.Name),
                                                    new XAttribute("MultiInstanceGuid", c.Name),
                                                    new XAttribute("Filterable", false)))),
                            new XAttribute("CategoryName", i.Name)))));
        }
    }
}
