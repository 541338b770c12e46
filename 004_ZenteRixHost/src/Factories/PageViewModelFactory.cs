/*
 * Turns a Page model into its view model. The constructor captures eighteen services once, and
 * Create passes those same instances, plus the page, to each new PageViewModel. Every page view
 * model from one factory therefore shares its logger, signal bus, dialogs, sessions and other
 * services. A page that fails its validity check produces no view model at all.
 */
namespace ZenteRix.Host.Factories
{
    using Api;
    using Api.Configuration;
    using Api.Core.Diagnostics;
    using Api.Core.Signals;
    using Api.Data.Sessions;
    using Api.Diagnostics;
    using Api.Model;
    using Api.Presentation;
    using Api.Presentation.Dialogs;
    using Api.Presentation.Displays;
    using Api.Presentation.Input;
    using Api.Presentation.Menu;
    using Api.Presentation.Pages;
    using Api.Presentation.Workbooks;
    using Platform.Presentation.Wpf.Interfaces.Page;
    using System.Diagnostics.CodeAnalysis;
    using ZenteRix.Host.Interfaces.Docking;
    using ZenteRix.Host.ViewModels;

    [ExcludeFromCodeCoverage]
    internal sealed class PageViewModelFactory : IPageViewModelFactory
    {
        #region Fields

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IAtlasMetrics atlasMetrics;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IClipboardService clipboardService;
        private readonly IContextMenuManager contextMenuManager;
        private readonly IDialogProvider dialogProvider;
        private readonly IDisplayFactory displayFactory;
        private readonly IKeyHandlingServiceFactory keyHandlingServiceFactory;
        private readonly ILogger logger;
        private readonly IModelController modelController;
        private readonly IPageGroupManager pageGroupManager;
        private readonly IPageService pageService;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        /// <summary>
        /// The field is spelled with a z while its interface type uses the s spelling; both refer
        /// to the same provider, which is later handed to PageViewModel.
        /// </summary>
        private readonly ISerialisedLayoutProvider serializedLayoutProvider;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IWorkbookService workbookService;
        private readonly IPreviewFeaturesConfigurationService previewFeaturesConfigurationService;
        #endregion

        #region Constructors

        /// <summary>
        /// Stores each dependency without null checks, so a missing service only shows up later,
        /// when Create hands it to PageViewModel or that view model uses it. The parameter order
        /// here differs from the field declarations and from the argument order in Create. Adding a
        /// service means editing all three places separately.
        /// </summary>
        public PageViewModelFactory(ILogger logger,
                                    ISignalBus signalBus,
                                    IAtlasMetrics atlasMetrics,
                                    IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
                                    IModelController modelController,
                                    IDisplayFactory displayFactory,
                                    ISerialisedLayoutProvider serializedLayoutProvider,
                                    IDispatcherSchedulerProvider schedulerProvider,
                                    IActiveDisplayManager activeDisplayManager,
                                    IDialogProvider dialogProvider,
                                    ISessionService sessionService,
                                    IContextMenuManager contextMenuManager,
                                    IKeyHandlingServiceFactory keyHandlingServiceFactory,
                                    IWorkbookService workbookService,
                                    IClipboardService clipboardService,
                                    IPageService pageService,
                                    IPageGroupManager pageGroupManager,
                                    IPreviewFeaturesConfigurationService previewFeaturesConfigurationService)
        {
            this.logger = logger;
            this.atlasMetrics = atlasMetrics;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.modelController = modelController;
            this.displayFactory = displayFactory;
            this.serializedLayoutProvider = serializedLayoutProvider;
            this.schedulerProvider = schedulerProvider;
            this.activeDisplayManager = activeDisplayManager;
            this.dialogProvider = dialogProvider;
            this.sessionService = sessionService;
            this.contextMenuManager = contextMenuManager;
            this.keyHandlingServiceFactory = keyHandlingServiceFactory;
            this.signalBus = signalBus;
            this.workbookService = workbookService;
            this.clipboardService = clipboardService;
            this.pageService = pageService;
            this.pageGroupManager = pageGroupManager;
            this.previewFeaturesConfigurationService = previewFeaturesConfigurationService;
        }

        #endregion

        #region IPageViewModelFactory Members

        public IPageViewModel Create(Page page)
        {
            // An invalid page yields null rather than a view model, so callers must check the
            // result before using it. A null page throws here when IsValid is read.
            if (!page.IsValid) 
            { 
                return null; 
            } 

            // Arguments are positional in PageViewModel's constructor order, which differs from
            // this factory's own parameter order. The scheduler provider comes before the
            // serialized layout provider, the environment info provider follows them, and the page
            // sits ninth.
            return new PageViewModel(this.logger, this.signalBus, this.atlasMetrics, this.modelController, this.displayFactory, this.schedulerProvider, this.serializedLayoutProvider, this.atlasEnvironmentInfoProvider, page, this.activeDisplayManager, this.dialogProvider, this.sessionService, this.contextMenuManager, this.keyHandlingServiceFactory, this.workbookService, this.clipboardService, this.pageService, this.pageGroupManager, this.previewFeaturesConfigurationService);
        }
        #endregion
    }
}
