/*
 * Extends a settings agent with four string folder settings for alarms, bit configuration,
 * circuits and PCU dash.
 */
using ZenteRix.Api.Configuration;

namespace ZenteRix.Plugins.ConfigurationManagement.Interfaces
{
    internal interface IRoamingConfigurationAgent : ISettingsAgent
    {
        string AlarmsFolderSetting { get; }
        string BitConfigFolderSetting { get; }
        string CircuitsFolderSetting { get; }
        string PCUDashFolderSetting { get; }
    }
}
