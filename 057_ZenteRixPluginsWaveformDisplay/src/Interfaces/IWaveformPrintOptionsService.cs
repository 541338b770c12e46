/*
 * Declares a contract that exposes the session-details and waveform print-option view models and
 * builds a sequence of PrintOption items from a container-controller factory.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.PrintOptions;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface IWaveformPrintOptionsService
    {
        SessionDetailsPrintOptionViewModel SessionDetailsPrintOptionViewModel { get; }
        WaveformPrintOptionsViewModel WaveformPrintOptionsViewModel { get; }

        /// <summary>
        /// Takes a delegate instead of a controller, so the caller supplies the container
        /// controller on demand rather than up front.
        /// </summary>
        IEnumerable<PrintOption> CreatePrintOptions(Func<ICompositeSessionContainerController> getCompositeSessionContainerController);
    }
}
