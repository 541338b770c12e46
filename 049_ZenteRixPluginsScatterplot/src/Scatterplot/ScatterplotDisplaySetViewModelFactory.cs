/*
 * Creates view models for scatterplot display sets. The active display manager, parameter set
 * provider cache, properties controller, logger and dispatcher scheduler provider are taken once
 * at construction and shared by every view model. The display set and its owning provider vary per
 * view model, so they are passed to Create.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot;

[ExcludeFromCodeCoverage]
internal sealed class ScatterplotDisplaySetViewModelFactory : IScatterplotDisplaySetViewModelFactory
{
    private readonly IActiveDisplayManager activeDisplayManager;
    private readonly ILogger logger;
    private readonly IParameterPropertiesController parameterPropertiesController;
    private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;
    private readonly IDispatcherSchedulerProvider schedulerProvider;

    public ScatterplotDisplaySetViewModelFactory(
        IActiveDisplayManager activeDisplayManager,
        IParameterSetProviderCacheService parameterSetProviderCacheService,
        IParameterPropertiesController parameterPropertiesController,
        ILogger logger,
        IDispatcherSchedulerProvider schedulerProvider)
    {
        this.logger = logger;
        this.activeDisplayManager = activeDisplayManager;
        this.parameterSetProviderCacheService = parameterSetProviderCacheService;
        this.parameterPropertiesController = parameterPropertiesController;
        this.schedulerProvider = schedulerProvider;
    }

    /// <summary>
    /// Each call returns a new view model that subscribes to the given display set's events
    /// immediately; the caller owns it and must dispose it to remove those subscriptions.
    /// </summary>
    public IScatterplotDisplaySetViewModel Create(IScatterplotDisplaySet scatterplotDisplaySet, IScatterplotDisplaySetProvider scatterplotDisplaySetProvider)
    {
        return new ScatterplotDisplaySetViewModel(scatterplotDisplaySet,
                                                  scatterplotDisplaySetProvider,
                                                  activeDisplayManager,
                                                  parameterSetProviderCacheService,
                                                  parameterPropertiesController,
                                                  logger,
                                                  schedulerProvider);
    }
}
