/*
 * Holds the session service, signal bus and dispatcher scheduler provider, each injected once. It
 * passes them, along with the mapping it is given, into every new ConfigurationViewModel, so each
 * mapping gets its own view model while the services are shared.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.DistanceModeMapping;

[ExcludeFromCodeCoverage]
internal sealed class ConfigurationViewModelFactory : IConfigurationViewModelFactory
{
    private readonly IDispatcherSchedulerProvider schedulerProvider;
    private readonly ISessionService sessionService;
    private readonly ISignalBus signalBus;

    public ConfigurationViewModelFactory(ISessionService sessionService, ISignalBus signalBus, IDispatcherSchedulerProvider schedulerProvider)
    {
        this.sessionService = sessionService;
        this.signalBus = signalBus;
        this.schedulerProvider = schedulerProvider;
    }

    public IConfigurationViewModel Create(IDistanceModeMapping distanceModeMapping)
    {
        // The argument order here differs from the factory's own constructor order and must follow
        // ConfigurationViewModel's parameters.
        return new ConfigurationViewModel(distanceModeMapping, this.sessionService, this.schedulerProvider, this.signalBus);
    }
}
