/*
 * Adds string settings for the constants and functions folders to a settings agent.
 */
namespace ZenteRix.Plugins.ConfigurationManagement.Interfaces
{
    internal interface ISqlRaceConfigurationAgent : ISettingsAgent
    {
        string ConstantsFolderSetting { get; }
        string FunctionsFolderSetting { get; }
    }
}
