/*
 * Builds one scatterplot display-set provider for each parameter set provider it is given. The
 * logger, signal bus, display-set factory and view-model factory are taken once at construction.
 * The same instances are then passed, with the caller's parameter set provider, into every
 * ScatterplotDisplaySetProvider this factory creates.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot;

[ExcludeFromCodeCoverage]
internal sealed class ScatterplotDisplaySetProviderFactory : IScatterplotDisplaySetProviderFactory
{
    private readonly ILogger logger;
    private readonly IScatterplotDisplaySetFactory scatterplotDisplaySetFactory;
    private readonly IScatterplotDisplaySetViewModelFactory scatterplotDisplaySetViewModelFactory;
    private readonly ISignalBus signalBus;

    public ScatterplotDisplaySetProviderFactory(ILogger logger,
                                                ISignalBus signalBus,
                                                IScatterplotDisplaySetFactory scatterplotDisplaySetFactory,
                                                IScatterplotDisplaySetViewModelFactory scatterplotDisplaySetViewModelFactory)
    {
        this.logger = logger;
        this.signalBus = signalBus;
        this.scatterplotDisplaySetFactory = scatterplotDisplaySetFactory;
        this.scatterplotDisplaySetViewModelFactory = scatterplotDisplaySetViewModelFactory;
    }

    /// <summary>
    /// Each call returns a new provider, so two calls with the same parameter set provider yield
    /// two separate providers that share these dependencies.
    /// </summary>
    public IScatterplotDisplaySetProvider Create(IParameterSetProvider parameterSetProvider)
    {
        return new ScatterplotDisplaySetProvider(logger,
                                                 signalBus,
                                                 scatterplotDisplaySetFactory,
                                                 scatterplotDisplaySetViewModelFactory,
                                                 parameterSetProvider);
    }
}
