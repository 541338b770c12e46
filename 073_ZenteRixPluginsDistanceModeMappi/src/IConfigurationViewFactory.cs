/*
 * Contract for building a ConfigurationView around a given view model.
 */
namespace ZenteRix.Plugins.DistanceModeMapping;

public interface IConfigurationViewFactory
{
    ConfigurationView Create(IConfigurationViewModel viewModel);
}
