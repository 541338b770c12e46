using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Timers;
using ZenteRix.Api.Data;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Services;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates the data logger of one dashboard page.
    /// </summary>
    internal sealed class DataLoggingServiceFactory : IDataLoggingServiceFactory
    {
        private readonly ILogger logger;
        private readonly ITimerFactory timerFactory;
        private readonly ITimeProvider timeProvider;
        private readonly IConfigurationService configurationService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IDashboardService dashboardService;
        private readonly IInvalidateThrottleFactory invalidateThrottleFactory;
        private readonly ITextWriterFactory textWriterFactory;

        /// <summary>
        /// All services are taken once here and shared by every logger this factory creates. Only
        /// the page view model differs between calls to Create.
        /// </summary>
        public DataLoggingServiceFactory(
            ILogger logger,
            ITimerFactory timerFactory,
            ITimeProvider timeProvider,
            IConfigurationService configurationService,
            IFileSystemProvider fileSystemProvider,
            IDashboardService dashboardService,
            IInvalidateThrottleFactory invalidateThrottleFactory,
            ITextWriterFactory textWriterFactory)
        {
            this.logger = logger;
            this.timerFactory = timerFactory;
            this.timeProvider = timeProvider;
            this.configurationService = configurationService;
            this.fileSystemProvider = fileSystemProvider;
            this.dashboardService = dashboardService;
            this.invalidateThrottleFactory = invalidateThrottleFactory;
            this.textWriterFactory = textWriterFactory;
        }

        /// <summary>
        /// Every call builds a new logger for the page. The arguments follow the DataLoggingService
        /// constructor order with the page last, so a service added there also needs a field, a
        /// constructor parameter and an argument here.
        /// </summary>
        public IDataLoggingService Create(IPageViewModel pageViewModel)
        {
            return new DataLoggingService(logger, timerFactory, timeProvider, configurationService, fileSystemProvider, dashboardService, invalidateThrottleFactory, textWriterFactory, pageViewModel);
        }
    }
}
