using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates the view model of one dashboard page with the plug-in's services.
    /// </summary>
    internal sealed class PageViewModelFactory : IPageViewModelFactory
    {
        private readonly IWorkbookService workbookService;
        private readonly IDashboardService dashboardService;
        private readonly IColumnDefinitionFactory columnDefinitionFactory;
        private readonly IDashboardParameterViewModelFactory dashboardParameterViewModelFactory;
        private readonly ILiveSessionViewModelFactory liveSessionViewModelFactory;
        private readonly IParameterDataViewModelFactory parameterDataViewModelFactory;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly IDashboardIconService iconProvider;
        private readonly ISessionLoaderService sessionLoaderService;
        private readonly IRunMonitorController runMonitorController;
        private readonly ILogger logger;
        private readonly IAtlasMetrics metrics;
        private readonly IThemeManager themeManager;
        private readonly IContextMenuManager contextMenuManager;
        private readonly ISignalBus signalBus;
        private readonly IDataLoggingServiceFactory dataLoggingServiceFactory;
        private readonly IMenuManager menuManager;

        /// <summary>
        /// Takes every service a page view model needs, so that pages created later get them
        /// without resolving them again. The same instances are shared by all pages this factory
        /// creates, including the data logging factory, from which each page gets its own logger.
        /// Adding a service means adding a field, a constructor parameter and an argument in
        /// Create, in the order of the PageViewModel constructor.
        /// </summary>
        public PageViewModelFactory(
            IWorkbookService workbookService,
            IDashboardService dashboardService,
            IColumnDefinitionFactory columnDefinitionFactory,
            IDashboardParameterViewModelFactory dashboardParameterViewModelFactory,
            ILiveSessionViewModelFactory liveSessionViewModelFactory,
            IParameterDataViewModelFactory parameterDataViewModelFactory,
            IDispatcherSchedulerProvider schedulerProvider,
            IDashboardIconService iconProvider,
            ISessionLoaderService sessionLoaderService,
            IRunMonitorController runMonitorController,
            ILogger logger,
            IAtlasMetrics metrics,
            IThemeManager themeManager,
            IContextMenuManager contextMenuManager,
            ISignalBus signalBus,
            IDataLoggingServiceFactory dataLoggingServiceFactory,
            IMenuManager menuManager)
        {
            this.workbookService = workbookService;
            this.dashboardService = dashboardService;
            this.columnDefinitionFactory = columnDefinitionFactory;
            this.dashboardParameterViewModelFactory = dashboardParameterViewModelFactory;
            this.liveSessionViewModelFactory = liveSessionViewModelFactory;
            this.parameterDataViewModelFactory = parameterDataViewModelFactory;
            this.schedulerProvider = schedulerProvider;
            this.iconProvider = iconProvider;
            this.sessionLoaderService = sessionLoaderService;
            this.runMonitorController = runMonitorController;
            this.logger = logger;
            this.metrics = metrics;
            this.themeManager = themeManager;
            this.contextMenuManager = contextMenuManager;
            this.signalBus = signalBus;
            this.dataLoggingServiceFactory = dataLoggingServiceFactory;
            this.menuManager = menuManager;
        }

        /// <summary>
        /// Each call builds a new page view model, with the shared services in constructor order
        /// and the page last. Calling it twice for one page gives two separate view models that
        /// share the same services, signal bus and run monitor controller.
        /// </summary>
        public IPageViewModel Create(IDashboardPage page)
        {
            return new PageViewModel(workbookService, dashboardService, columnDefinitionFactory, dashboardParameterViewModelFactory, liveSessionViewModelFactory, parameterDataViewModelFactory, schedulerProvider, iconProvider, sessionLoaderService, runMonitorController, logger, metrics, themeManager, contextMenuManager, signalBus, dataLoggingServiceFactory, menuManager, page);
        }
    }
}
