/*
 * Exposes the settings category pair and the call that registers default settings.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    internal interface ITelraVexConfigurationService
    {
        string ConfigCategory { get; }
        string ConfigSubCategory { get; }
        void RegisterDefaults();
    }
}
