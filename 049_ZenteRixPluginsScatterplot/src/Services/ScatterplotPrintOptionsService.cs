/*
 * Builds the print options offered for a scatterplot: a session details option followed by a
 * scatterplot option. Each option is paired with the view registered under its name. The session
 * details view model is initialised with the caller's container getter before any lookup, so it is
 * initialised even when the method fails. If either view registration is missing, an error is
 * logged and null is returned instead of a list.
 */
using System.Collections.Generic;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Presentation.Wpf.PrintOptions;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Properties;
using ZenteRix.Plugins.Scatterplot.ViewModels;

namespace ZenteRix.Plugins.Scatterplot.Services
{
    internal class ScatterplotPrintOptionsService : IScatterplotPrintOptionsService
    {
        private readonly ILogger logger;
        private readonly IViewRegistry viewRegistry;

        public ScatterplotPrintOptionsService(ILogger logger, IViewRegistry viewRegistry, SessionDetailsPrintOptionViewModel sessionDetailsPrintOptionViewModel, ScatterplotPrintOptionsViewModel scatterplotPrintOptionsViewModel)
        {
            this.viewRegistry = viewRegistry;
            this.logger = logger;
            this.SessionDetailsPrintOptionViewModel = sessionDetailsPrintOptionViewModel;
            this.ScatterplotPrintOptionsViewModel = scatterplotPrintOptionsViewModel;
        }

        public ScatterplotPrintOptionsViewModel ScatterplotPrintOptionsViewModel { get; }

        public SessionDetailsPrintOptionViewModel SessionDetailsPrintOptionViewModel { get; }

        /// <summary>
        /// The getter is handed to the view model rather than called here, so the container is
        /// resolved by the view model whenever it needs it.
        /// </summary>
        public IEnumerable<PrintOption> CreatePrintOptions(System.Func<ICompositeSessionContainerController> getCompositeSessionContainerController)
        {
            this.SessionDetailsPrintOptionViewModel.Initialise(getCompositeSessionContainerController);

            IViewRegistration? sessionDetailsPrintOptionView = this.viewRegistry.GetRegistration(PresentationResources.PrintOptionSessionDetailsViewName);
            // The session details lookup runs first, so a missing session details view returns
            // before the scatterplot view is looked up.
            if (sessionDetailsPrintOptionView is null)
            {
                this.logger.Error("Unable to get view registration for session details print options");
                return null;
            }

            IViewRegistration? scatterplotPrintOptionView = this.viewRegistry.GetRegistration(Resources.ScatterplotPrintOptionsView);
            if (scatterplotPrintOptionView is null)
            {
                this.logger.Error("Unable to get view registration for scatterplot print options");
                return null;
            }

            // The list order puts the session details option first and the scatterplot option
            // second. The scatterplot option uses its view name as its header.
            return new List<PrintOption>
            {
                new(PresentationResources.PrintOptionSessionDetailsHeader, sessionDetailsPrintOptionView),
                new(Resources.ScatterplotPrintOptionsView, scatterplotPrintOptionView)
            };
        }
    }
}
