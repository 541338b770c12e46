/*
 * Contract for building a view model tied to one distance mapping.
 */
namespace ZenteRix.Plugins.DistanceModeMapping;

public interface IConfigurationViewModelFactory
{
    IConfigurationViewModel Create(IDistanceModeMapping distanceModeMapping);
}
