/*
 * Supplies the print options for a waveform display. It first readies the session details view
 * model for the current session container. It then looks up the registered views for session
 * details and for waveform print settings and pairs each with a title. The two view models are
 * received at construction and exposed as properties, so the same instances back every list this
 * service produces.
 */
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.PrintOptions;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Services;

internal class WaveformPrintOptionsService : IWaveformPrintOptionsService
{
    private readonly ILogger logger;
    private readonly IViewRegistry viewRegistry;

    public WaveformPrintOptionsService(ILogger logger, IViewRegistry viewRegistry, SessionDetailsPrintOptionViewModel sessionDetailsPrintOptionViewModel, WaveformPrintOptionsViewModel waveformPrintOptionsViewModel)
    {
        this.viewRegistry = viewRegistry;
        this.logger = logger;
        SessionDetailsPrintOptionViewModel = sessionDetailsPrintOptionViewModel;
        WaveformPrintOptionsViewModel = waveformPrintOptionsViewModel;
    }

    public SessionDetailsPrintOptionViewModel SessionDetailsPrintOptionViewModel { get; }

    public WaveformPrintOptionsViewModel WaveformPrintOptionsViewModel { get; }

    public IEnumerable<PrintOption> CreatePrintOptions(Func<ICompositeSessionContainerController> getCompositeSessionContainerController)
    {
        // Initialisation runs before either lookup, so the view model is primed with the delegate
        // even when the method later returns null.
        SessionDetailsPrintOptionViewModel.Initialise(getCompositeSessionContainerController);

        var sessionViewRegistration = viewRegistry.GetRegistration(PresentationResources.PrintOptionSessionDetailsViewName);

        if (sessionViewRegistration == null)
        {
            logger.Error("Unable to get view registration for session details print options");
            // A missing registration yields null, not an empty list, so callers must check for
            // null before iterating.
            return null;
        }

        var waveformViewRegistration = viewRegistry.GetRegistration(Resources.WaveformPrintOptionsView);

        if (waveformViewRegistration == null)
        {
            logger.Error("Unable to get view registration for waveform print options");
            // Same null result when only the waveform view is unregistered, even though the
            // session lookup succeeded.
            return null;
        }

        // The list always holds exactly these two entries in this order; the waveform option uses
        // the same resource string as its title that served as its lookup key.
        var printOptions = new List<PrintOption>
        {
            new PrintOption(PresentationResources.PrintOptionSessionDetailsHeader, sessionViewRegistration),
            new PrintOption(Resources.WaveformPrintOptionsView, waveformViewRegistration)
        };

        return printOptions;
    }
}
