/*
 * Builds the waveform display's helper objects: each Create method constructs a new instance on
 * every call from the caller's arguments, sometimes adding services the factory received once in
 * its constructor. The factory keeps nothing it builds, so the caller wires the object graph by
 * passing one call's result into the next. The signatures set an order: the x-axis assistant feeds
 * the timebase validator, and those two, the event retrieval object and the parameter property
 * cache feed the display cache. The display cache then feeds the event data service and both
 * managers, and the event data service also feeds the requests manager.
 */
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRanges;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.EventVisibility;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.Models.Zoom;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.WaveformDisplay.Services;

/// <summary>
/// Every member only forwards arguments to a constructor, and the class is excluded from coverage
/// measurement.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class WaveformFactory : IWaveformFactory
{
    /// <summary>
    /// Set once by the constructor and reused across calls; only some Create methods forward them,
    /// and those methods do not take these services from the caller.
    /// </summary>
    private readonly IPerformanceSettingsProvider performanceSettingsProvider;
    private readonly ISessionService sessionService;
    private readonly ITimeProvider timeProvider;
    private readonly ILogger logger;
    
    public WaveformFactory(
        ISessionService sessionService,
        IPerformanceSettingsProvider performanceSettingsProvider,
        ITimeProvider timeProvider,
        ILogger logger)
    {
        this.sessionService = sessionService;
        this.performanceSettingsProvider = performanceSettingsProvider;
        this.timeProvider = timeProvider;
        this.logger = logger;
    }
    
    /// <summary>
    /// The logger parameter shadows the factory's logger field, so the manager built here logs
    /// through whatever logger the caller passes, not the constructor's.
    /// </summary>
    public IDataRangesManager CreateDataRangesManager(
        ISessionValidator sessionValidator,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
        ITimebaseValidator timebaseValidator,
        IDisplayCache displayCache,
        ILogger logger)
    {
        return new DataRangesManager(
            sessionValidator,
            dispatcherSchedulerProvider,
            timebaseValidator,
            displayCache,
            logger);
    }
    
    public IDataRequestsManager CreateDataRequestsManager(
        ISessionValidator sessionValidator,
        IParameterSetProvider parameterSetProvider,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
        ITimebaseValidator timebaseValidator,
        IDisplayCache displayCache,
        IXAxisMappingInstance xAxisMappingInstance,
        IEventDataService eventDataService,
        ILogger logger)
    {
        // Besides the caller's eight arguments, the manager also gets the factory's performance
        // settings provider and time provider, so every requests manager built here shares those
        // two instances.
        return new DataRequestsManager(
            sessionValidator,
            parameterSetProvider,
            dispatcherSchedulerProvider,
            timebaseValidator,
            displayCache,
            xAxisMappingInstance,
            eventDataService,
            performanceSettingsProvider,
            timeProvider,
            logger);
    }
    
    public IDisplayCache CreateDisplayCache(
        ILogger logger,
        IAutoFitHelper autoFitHelper,
        IGenericXAxisAssistant genericXAxisAssistant,
        ITimebaseValidator timebaseValidator,
        IEventRetrievalAndVisibility eventRetrievalAndVisibility,
        IParameterPropertyCache parameterPropertyCache)
    {
        // The caller must already hold the x-axis assistant, timebase validator, event retrieval
        // object and parameter property cache, which the other Create methods here can build.
        return new DisplayCache(
            logger,
            autoFitHelper,
            genericXAxisAssistant,
            timebaseValidator,
            eventRetrievalAndVisibility,
            parameterPropertyCache);
    }
    
    public EventDataService CreateEventDataService(
        ISessionValidator sessionValidator,
        IEventFilterService eventFilterService,
        IEventRetrievalAndVisibility eventRetrievalAndVisibility,
        ITimebaseValidator timebaseValidator,
        IDisplayCache displayCache,
        IWaveformSceneRenderer renderer)
    {
        // Returns the concrete EventDataService rather than an interface; this result is what
        // CreateDataRequestsManager takes as its event data service argument.
        return new EventDataService(
            sessionValidator,
            eventFilterService,
            eventRetrievalAndVisibility,
            timebaseValidator,
            displayCache,
            renderer);
    }
    
    public EventRetrievalAndVisibility CreateEventRetrievalAndVisibility()
    {
        // Takes no inputs, so each call yields an independent object; if the display cache and the
        // event data service should share one, the caller must pass the same instance to both.
        return new EventRetrievalAndVisibility();
    }
    
    public IGenericXAxisAssistant CreateGenericXAxisAssistant(IXAxisMappingInstance xAxisMappingInstance)
    {
        return new GenericXAxisAssistant(xAxisMappingInstance);
    }
    
    public LapMarkerPool CreateLapMarkerPool()
    {
        return new LapMarkerPool();
    }

    public LegendConfiguration CreateLegendConfiguration()
    {
        return new LegendConfiguration();
    }

    public LegendViewModel CreateLegendViewModel(
        ISignalBus signalBus,
        IKeyHandlingService keyHandlingService,
        IClipboardService clipboardService,
        ISessionService sessionService,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
        IParameterSetProvider parameterSetProvider,
        IDisplayCache displayCache,
        IGenericXAxisAssistant genericXAxisAssistant,
        Func<ICompositeSessionContainerController, bool> shouldDisplayProcessingExecute,
        Func<ICompositeSessionContainerController> getCompositeSessionContainerController,
        Func<IReadOnlyList<ICompositeSessionController>> getCompositeSessions,
        IStatisticsSettings statisticsSettings,
        IWindowLoader windowLoader,
        Guid parentInstanceIdentifier,
        bool showWarningIndicators,
        bool showUnits,
        bool isReferenceCursorActive,
        StatisticLevel referenceCursorUses)
    {
        // The three delegates are handed on without being invoked here, so any call to them
        // happens inside the view model.
        return new LegendViewModel(
            signalBus,
            keyHandlingService,
            clipboardService,
            dispatcherSchedulerProvider,
            parameterSetProvider,
            displayCache,
            genericXAxisAssistant,
            shouldDisplayProcessingExecute,
            getCompositeSessionContainerController,
            getCompositeSessions,
            statisticsSettings,
            windowLoader,
            parentInstanceIdentifier,
            showWarningIndicators,
            showUnits,
            isReferenceCursorActive,
            referenceCursorUses);
    }

    public IParameterPropertyCache CreateParameterPropertyCache()
    {
        // Built from the factory's own session service, so the caller supplies nothing.
        return new ParameterPropertyCache(
            sessionService);
    }

    public StatisticsManager CreateStatisticsManager(
        IStatisticsController statisticsController,
        IParameterSetProvider parameterSetProvider,
        ILogger logger)
    {
        // Uses the caller's logger parameter, which shadows the factory field.
        return new StatisticsManager(
            statisticsController,
            parameterSetProvider,
            logger);
    }

    public TimebasePanAndZoomAssistant CreateTimebasePanAndZoomAssistant(
        ISessionValidator sessionValidator,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
        IXAxisMappingInstance xAxisMappingInstance,
        IGenericXAxisAssistant genericXAxisAssistant,
        ISignalBus signalBus)
    {
        return new TimebasePanAndZoomAssistant(
            sessionValidator,
            dispatcherSchedulerProvider,
            xAxisMappingInstance,
            genericXAxisAssistant,
            signalBus);
    }

    public ITimebaseValidator CreateTimebaseValidator(
        IGenericXAxisAssistant genericXAxisAssistant,
        ICircuitStripeDataProvider circuitStripeDataProvider)
    {
        // Unlike the managers and the display cache, the validator gets the factory's constructor
        // logger, because this method has no logger parameter.
        return new TimebaseValidator(
            genericXAxisAssistant, circuitStripeDataProvider, logger);
    }

    public ITraceHighlighter CreateTraceHighlighter()
    {
        // Parameterless like the pool and legend configuration builders; each call returns a fresh
        // highlighter.
        return new TraceHighlighter();
    }
}
