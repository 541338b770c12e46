using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.Scatterplot.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.PrintOptions;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Supplies the print options for the scatterplot. The session controller is passed as a
    /// delegate, so it is only fetched when CreatePrintOptions runs, not when the service is built.
    /// </summary>
    internal interface IScatterplotPrintOptionsService
    {
        /// <summary>
        /// Gets the ScatterplotPrintOptionsViewModel derived from the current session
        /// </summary>
        ScatterplotPrintOptionsViewModel ScatterplotPrintOptionsViewModel { get; }

        /// <summary>
        /// Gets the SessionDetailsPrintOptionViewModel derived from the current session
        /// </summary>
        SessionDetailsPrintOptionViewModel SessionDetailsPrintOptionViewModel { get; }

        /// <summary>
        /// Gets the print options to use in printing
        /// </summary>
        /// <returns>The print options to use in printing</returns>
        IEnumerable<PrintOption> CreatePrintOptions(Func<ICompositeSessionContainerController> getCompositeSessionContainerController);
    }
}
