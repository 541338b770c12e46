using System;
using System.Collections.Generic;
using System.Reactive.PlatformServices;

using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRanges;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.Zoom;
using ZenteRix.Plugins.WaveformDisplay.Models.EventVisibility;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.Services;
using ZenteRix.Plugins.WaveformDisplay.Views;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    /// <summary>
    /// Creates the display's helper objects; some are returned through interfaces and some as
    /// concrete classes. The parameters fix a creation order. The generic x-axis assistant needs
    /// only an x-axis mapping. The timebase validator needs that assistant and the circuit stripe
    /// data provider. The display cache needs the assistant, the validator, the event retrieval and
    /// visibility object, and the property cache. The range and request managers, the event data
    /// service and the legend view model all need the display cache. The request manager also needs
    /// the event data service, which in turn takes a renderer.
    /// </summary>
    internal interface IWaveformFactory
    {
        IDataRangesManager CreateDataRangesManager(ISessionValidator sessionValidator, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ITimebaseValidator timebaseValidator, IDisplayCache displayCache, ILogger logger);
        /// <summary>
        /// The only creator here that takes both the x-axis mapping instance and the event data
        /// service.
        /// </summary>
        IDataRequestsManager CreateDataRequestsManager(ISessionValidator sessionValidator, IParameterSetProvider parameterSetProvider, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ITimebaseValidator timebaseValidator, IDisplayCache displayCache, IXAxisMappingInstance xAxisMappingInstance, IEventDataService eventDataService, ILogger logger);
        IDisplayCache CreateDisplayCache(ILogger logger, IAutoFitHelper autoFitHelper, IGenericXAxisAssistant genericXAxisAssistant, ITimebaseValidator timebaseValidator, IEventRetrievalAndVisibility eventRetrievalAndVisibility, IParameterPropertyCache parameterPropertyCache);
        /// <summary>
        /// Returns the concrete EventDataService. Its renderer argument offers only ClearTheDisplay
        /// and InvalidateTheDisplay.
        /// </summary>
        EventDataService CreateEventDataService(ISessionValidator sessionValidator, IEventFilterService eventFilterService, IEventRetrievalAndVisibility eventRetrievalAndVisibility, ITimebaseValidator timebaseValidator, IDisplayCache displayCache, IWaveformSceneRenderer renderer);
        /// <summary>
        /// Takes no arguments, so it can be created before the display cache and event data service
        /// that need it.
        /// </summary>
        EventRetrievalAndVisibility CreateEventRetrievalAndVisibility();
        IGenericXAxisAssistant CreateGenericXAxisAssistant(IXAxisMappingInstance xAxisMappingInstance);
        LapMarkerPool CreateLapMarkerPool();
        LegendConfiguration CreateLegendConfiguration();
        /// <summary>
        /// Takes delegates for the display-processing check, the current session container and the
        /// composite session list, so these can be read when needed rather than fixed at creation.
        /// Flags set the initial warning indicators, units and reference cursor state, and a Guid
        /// identifies the parent instance.
        /// </summary>
        LegendViewModel CreateLegendViewModel(ISignalBus signalBus, IKeyHandlingService keyHandlingService, IClipboardService clipboardService, ISessionService sessionService, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IParameterSetProvider parameterSetProvider, IDisplayCache displayCache, IGenericXAxisAssistant genericXAxisAssistant, Func<ICompositeSessionContainerController, bool> shouldDisplayProcessingExecute, Func<ICompositeSessionContainerController> getCompositeSessionContainerController, Func<IReadOnlyList<ICompositeSessionController>> getCompositeSessions, IStatisticsSettings statisticsSettings, IWindowLoader windowLoader, Guid parentInstanceIdentifier, bool showWarningIndicators, bool showUnits, bool isReferenceCursorActive, StatisticLevel referenceCursorUses);
        IParameterPropertyCache CreateParameterPropertyCache();
        /// <summary>
        /// Needs a statistics controller, the parameter set provider and a logger.
        /// </summary>
        StatisticsManager CreateStatisticsManager(IStatisticsController statisticsController, IParameterSetProvider parameterSetProvider, ILogger logger);
        /// <summary>
        /// Takes the same kind of generic x-axis assistant and mapping instance as the other x-axis
        /// helpers, plus a signal bus.
        /// </summary>
        TimebasePanAndZoomAssistant CreateTimebasePanAndZoomAssistant(ISessionValidator sessionValidator, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IXAxisMappingInstance xAxisMappingInstance, IGenericXAxisAssistant genericXAxisAssistant, ISignalBus signalBus);
        /// <summary>
        /// Takes the circuit stripe data provider that IWaveformScene.SetFromViewModel also
        /// receives.
        /// </summary>
        ITimebaseValidator CreateTimebaseValidator(IGenericXAxisAssistant genericXAxisAssistant, ICircuitStripeDataProvider circuitStripeDataProvider);

    }
}
