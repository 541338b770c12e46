/*
 * Builds session summary view models. The factory is created once with a logger, a signal bus, a
 * dispatcher scheduler provider and a clipboard service. Each Create call passes those shared
 * services, together with the given session summary and data source, into a new
 * DataSourceSessionSummaryViewModel.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal sealed class DataSourceSessionSummaryViewModelFactory : IDataSourceSessionSummaryViewModelFactory
    {
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

        private readonly ILogger logger;

        private readonly ISessionSummaryFactory sessionSummaryFactory;

        private readonly ISignalBus signalBus;

        private readonly IClipboardService clipboardService;

        public DataSourceSessionSummaryViewModelFactory(
            ISessionSummaryFactory sessionSummaryFactory,
            ILogger logger,
            ISignalBus signalBus,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IClipboardService clipboardService)
        {
            this.sessionSummaryFactory = sessionSummaryFactory;
            this.logger = logger;
            this.signalBus = signalBus;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.clipboardService = clipboardService;
        }
        
        /// <summary>
        /// Nothing is cached, so two calls with the same summary and data source return two
        /// distinct view models that share the same service objects.
        /// </summary>
        public IDataSourceSessionSummaryViewModel Create(ISessionSummary sessionSummary, IDataSource dataSource)
        {
            return new DataSourceSessionSummaryViewModel(sessionSummary, dataSource, logger, signalBus, dispatcherSchedulerProvider, clipboardService);
        }
    }
}
