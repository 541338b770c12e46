/*
 * Declares one read-write property holding a bit configuration file path.
 */
namespace ZenteRix.Plugins.BitDisplay.Interfaces
{
    interface IBitDisplayConfigurationViewModel
    {
        string BitConfigurationFilePath { get; set; }
    }
}
