/*
 * Contract for a named group of settings: ExtractSettings returns them as one XML element, and
 * ApplySettings takes elements back; both accept setting names to exclude.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZenteRix.Plugins.ConfigurationManagement.Interfaces
{
    public interface ISettingsAgent
    {
        string ConfigurationName { get; }
        void ApplySettings(IReadOnlyList<XElement> settingsToApply, IReadOnlyList<string> settingsToExclude);
        XElement ExtractSettings(IReadOnlyList<string> settingsToExclude);
    }
}
