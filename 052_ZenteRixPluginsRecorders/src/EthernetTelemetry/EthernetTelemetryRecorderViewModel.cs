/*
 * Declares the concrete Ethernet telemetry view model, a primary-constructor class that passes all
 * its dependencies unchanged to EthernetRecorderViewModelBase and adds no members of its own.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry;

internal sealed class EthernetTelemetryRecorderViewModel(ISignalBus signalBus, IRecorder recorder, IViewFactory viewFactory, IViewRegistry viewRegistry,
        ILogger logger, ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel, IDispatcherSchedulerProvider schedulerProvider)
    : EthernetRecorderViewModelBase(signalBus, recorder, viewFactory, viewRegistry, logger, sqlRaceConfigurationViewModel, schedulerProvider);
