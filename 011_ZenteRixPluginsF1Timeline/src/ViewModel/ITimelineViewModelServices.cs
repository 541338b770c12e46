/*
 * Bundles the factories and services that timeline view models and session items draw on, so they
 * can be passed around as one object. CompositeSessionItemFactory.Create takes such a bundle and
 * passes it on to each CompositeSessionItem it builds. The bundle includes logging, dispatcher
 * scheduling, dialogs, signals, session and compare-set services, and axis mapping.
 */
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems;
using ZenteRix.Plugins.F1Timeline.Interfaces;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    internal interface ITimelineViewModelServices
    {
        ICompositeSessionItemFactory CompositeSessionItemFactory { get; }
        ICompositeSessionItemViewModelFactory CompositeSessionItemViewModelFactory { get; }
        /// <summary>
        /// This is the same factory type that ICompositeSessionItemViewModelFactory.Create takes as
        /// its argument.
        /// </summary>
        ILapMarkerViewModelFactory LapMarkerViewModelFactory { get; }
        ICompareSetItemViewModelFactory CompareSetItemViewModelFactory { get; }
        ISessionDetailsDefaultsConfigurationService ConfigurationService { get; }
        IDialogProvider DialogProvider { get; }
        IDispatcherSchedulerProvider SchedulerProvider { get; }
        ISessionService SessionService { get; }
        ISetCompareService SetCompareService { get; }
        ISessionUnloadRequestFactory SessionUnloadRequestFactory { get; }
        ISignalBus SignalBus { get; }
        ILogger Logger { get; }
        IActiveDisplayManager ActiveDisplayManager { get; }
        IXAxisMappingsController XAxisMappingsController { get; }
    }
}
