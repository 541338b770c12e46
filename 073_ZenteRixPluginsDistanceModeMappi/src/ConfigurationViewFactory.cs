/*
 * Creates a ConfigurationView bound to the supplied view model, with no other setup.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.DistanceModeMapping;

[ExcludeFromCodeCoverage]
internal sealed class ConfigurationViewFactory : IConfigurationViewFactory
{
    public ConfigurationView Create(IConfigurationViewModel viewModel) => new ConfigurationView(viewModel);
}
