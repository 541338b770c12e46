/*
 * Keeps one summary display data handler per display identity and drives those handlers from
 * workbook signals. Handlers are created on demand through GetDataHandler, or at workbook load for
 * every summary display, at any nesting depth, that has automatic snapshots enabled. Loading a
 * workbook disposes all existing handlers before rebuilding; loading sessions initialises them;
 * closing disposes them; an association change moves unlocked handlers to the newly associated
 * session container. Each handler gets its own parameter set provider, cached under the display's
 * identity, and its own statistics controller, while one circuit information provider is shared by
 * all.
 */
namespace ZenteRix.Plugins.SummaryDisplay.Snapshots.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;

    using ZenteRix.Api;
    using ZenteRix.Api.AxisMapping;
    using ZenteRix.Api.Configuration;
    using ZenteRix.Api.Core;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Core.System;
    using ZenteRix.Api.Data;
    using ZenteRix.Api.Data.Parameters;
    using ZenteRix.Api.Data.ParameterDataAccess;
    using ZenteRix.Api.Data.Sessions;
    using ZenteRix.Api.Model;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Api.Presentation.Workbooks;
    using ZenteRix.Api.Signals;
    using ZenteRix.Plugins.Circuit.Common;
    using ZenteRix.Plugins.SummaryDisplay.Configuration;
    using ZenteRix.Plugins.SummaryDisplay.Interfaces;
    using ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces;

    internal sealed class SummaryDisplayDataHandlerService : DisposableBase, ISummaryDisplayDataHandlerService
    {
        /// <summary>
        /// Cap applied to each display's parameter set provider before it is initialised.
        /// </summary>
        private const int MaximumNumberOfParameters = 200;

        private readonly ICircuitInformationProvider circuitInformationProvider;

        private readonly ICircuitService circuitService;

        private readonly IComponentResolver componentResolver;

        /// <summary>
        /// Keyed by Display.Identity. The service owns these handlers and disposes them on removal,
        /// on workbook load or close, and on its own disposal.
        /// </summary>
        private readonly IDictionary<string, ISummaryDisplayDataHandler> dataHandlers;

        private readonly IFileSystemProvider fileSystemProvider;

        private readonly ILogger logger;

        private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;

        private readonly IParameterSetProviderFactory parameterSetProviderFactory;

        private readonly ISessionService sessionService;

        private readonly ISignalBus signalBus;

        private readonly CompositeDisposable signalSubscriptions;

        private readonly ISnapshotFormatterFactory snapshotFormatterFactory;

        private readonly IStatisticsControllerFactory statisticsControllerFactory;

        private readonly ISummaryDisplayConfigurationService summaryDisplayConfigurationService;

        private readonly IWorkbookService workbookService;

        private readonly IXAxisMappingsController xAxisMappingsController;

        public SummaryDisplayDataHandlerService(
            IActiveDisplayManager activeDisplayManager,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IFileSystemProvider fileSystemProvider,
            ILogger logger,
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterSetProviderFactory parameterSetProviderFactory,
            ISessionService sessionService,
            ISignalBus signalBus,
            ISnapshotFormatterFactory snapshotFormatterFactory,
            IStatisticsControllerFactory statisticsControllerFactory,
            ISummaryDisplayConfigurationService summaryDisplayConfigurationService,
            IWorkbookService workbookService,
            IComponentResolver componentResolver,
            IConfigurationService configurationService,
            ICircuitService circuitService,
            IPdaService pdaService,
            IXAxisMappingsController xAxisMappingsController)
        {
            this.fileSystemProvider = fileSystemProvider;
            this.logger = logger;
            this.parameterSetProviderCacheService = parameterSetProviderCacheService;
            this.parameterSetProviderFactory = parameterSetProviderFactory;
            this.sessionService = sessionService;
            this.signalBus = signalBus;
            this.snapshotFormatterFactory = snapshotFormatterFactory;
            this.statisticsControllerFactory = statisticsControllerFactory;
            this.summaryDisplayConfigurationService = summaryDisplayConfigurationService;
            this.workbookService = workbookService;
            this.componentResolver = componentResolver;
            this.xAxisMappingsController = xAxisMappingsController;

            signalSubscriptions = new CompositeDisposable();
            dataHandlers = new Dictionary<string, ISummaryDisplayDataHandler>();
            this.circuitService = circuitService;
            // One provider is built here and passed to every handler this service creates;
            // configurationService and pdaService are used only to build it.
            circuitInformationProvider = new CircuitInformationProvider(configurationService, circuitService, pdaService, logger);

            // Subscribing last means no signal handler can run before the dictionary and
            // subscription container exist.
            SubscribeToSignals();
        }

        public ISummaryDisplayDataHandler GetDataHandler(Display display)
        {
            // Repeated calls for the same display return the same instance; a handler is created
            // only on a miss.
            if (dataHandlers.TryGetValue(display.Identity, out ISummaryDisplayDataHandler summaryDisplayDataHandler))
            {
                return summaryDisplayDataHandler;
            }

            summaryDisplayDataHandler = CreateDataHandler(display);
            dataHandlers.Add(display.Identity, summaryDisplayDataHandler);
            return summaryDisplayDataHandler;
        }

        public void RemoveDataHandler(ISummaryDisplayDataHandler dataHandler)
        {
            // The entry is removed by the identity the handler reports, and the handler is
            // disposed whether or not that entry was present.
            dataHandlers.Remove(dataHandler.GetDisplayIdentity());
            dataHandler.Dispose();
        }

        protected override void OnDisposeManagedResources()
        {
            // All handlers are disposed and cleared first, then all four signal subscriptions end.
            ClearAndDisposeDataHandlers();
            signalSubscriptions.Dispose();
        }

        private void ClearAndDisposeDataHandlers()
        {
            foreach (KeyValuePair<string, ISummaryDisplayDataHandler> kv in dataHandlers)
            {
                kv.Value.Dispose();
            }

            dataHandlers.Clear();
        }

        private ISummaryDisplayDataHandler CreateDataHandler(Display display)
        {
            // The provider is created, initialised and cached before the handler, which receives
            // it ready to use.
            IParameterSetProvider parameterSetProvider = CreateInitialiseAndCacheParameterSetProvider(display);

            // Get the SummaryDisplay's corresponding CompositeSessionContainerController...
            ICompositeSessionContainerController compositeSessionContainerController =
                sessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.SetNumber == display.CompositeSessionContainerSetNumber);

            return new SummaryDisplayDataHandler(
                                                componentResolver,
                                                compositeSessionContainerController,
                                                display,
                                                fileSystemProvider,
                                                logger,
                                                parameterSetProvider,
                                                sessionService,
                                                signalBus,
                                                snapshotFormatterFactory,
                                                statisticsControllerFactory.Create(),
                                                summaryDisplayConfigurationService,
                                                workbookService,
                                                circuitInformationProvider,
                                                circuitService,
                                                xAxisMappingsController);
        }

        private IParameterSetProvider CreateInitialiseAndCacheParameterSetProvider(Display display)
        {
            // Construct the cache entry identity using the display...
            ScopeIdentity cacheEntryIdentity = new ScopeIdentity(display.Identity);

            // ...create...
            IParameterSetProvider parameterSetProvider = parameterSetProviderFactory.Create();

            // Set before Initialise so the provider already carries the cap when it is
            // initialised.
            parameterSetProvider.MaximumNumberOfParameters = MaximumNumberOfParameters;

            // ...initialise...
            parameterSetProvider.Initialise(cacheEntryIdentity, workbookService.CurrentWorkbook, display);

            // ...cache...
            parameterSetProviderCacheService.AddParameterSetProviderToCache(parameterSetProvider, cacheEntryIdentity);

            return parameterSetProvider;
        }

        private void HandleWorkbookAssociationChanged(WorkbookAssociationChanged payload)
        {
            // The payload carries the set number of the newly associated container.
            int setNumber = payload.Data;
            foreach (ISummaryDisplayDataHandler dataHandler in dataHandlers.Values)
            {
                Display display = dataHandler.Display;
                if (display.IsLockedToCurrentAssociation)
                {
                    continue;
                }

                // A handler with no container yields null here, which is not true, so it is
                // switched. Example: a handler on set 2 with payload 2 is skipped; with payload 3
                // it goes on to the page check.
                if (dataHandler.CompositeSessionContainerController?.SetNumber.Equals(setNumber) == true)
                {
                    continue;
                }

                // When no page matches, the error is logged and the handler is still switched,
                // because only a locked page leads to a skip.
                Page page = workbookService.CurrentWorkbook.Pages.FirstOrDefault(p => p.Identity.Equals(display.ParentIdentity));
                if (page == null)
                {
                    logger.Error($"Unable to map display ({display.Title}, {display.Identity}) to an existing page in the workbook " +
                                 $"({workbookService.CurrentWorkbook.Pages.Count} pages) based on its parent identity ({display.ParentIdentity})");
                }
                else if (page.IsLockedToCurrentAssociation)
                {
                    continue;
                }

                // First throws if no container has the new set number.
                dataHandler.OnCompositeSessionContainerChanged(sessionService.CompositeSessionContainerControllers.First(s => s.SetNumber == setNumber));
            }
        }

        private void HandleWorkbookClosed(WorkbookClosed payload)
        {
            ClearAndDisposeDataHandlers();
        }

        private void HandleWorkbookLoaded(WorkbookLoaded payload)
        {
            // Handlers from the previous workbook are disposed before the new workbook's displays
            // are walked.
            foreach (KeyValuePair<string, ISummaryDisplayDataHandler> kv in dataHandlers)
            {
                kv.Value.Dispose();
            }

            dataHandlers.Clear();
            Workbook workbook = payload.Data;

            // Displays at workbook level and those on each page are both walked.
            ProcessDisplays(workbook.Displays);

            foreach (Page page in workbook.Pages)
            {
                ProcessDisplays(page.Displays);
            }
        }

        private void HandleWorkbookSessionsLoaded(WorkbookSessionsLoaded payload)
        {
            foreach (ISummaryDisplayDataHandler dataHandler in dataHandlers.Values)
            {
                // Every handler is initialised here, including any created earlier on demand.
                dataHandler.Initialise();
            }
        }

        private void ProcessDisplays(IEnumerable<Display> displays)
        {
            foreach (Display childDisplay in displays)
            {
                // Nested displays are walked first, so summary displays at any depth get handlers,
                // including those inside displays of other types.
                if (childDisplay.Displays.Any())
                {
                    ProcessDisplays(childDisplay.Displays);
                }

                if (childDisplay.DisplayType != "SummaryDisplay")
                {
                    continue;
                }

                // A display that lacks the setting, or has it false, gets no handler here. Add
                // throws if the same identity is met twice.
                if (childDisplay.TryGetValue("AutomaticSnapshots", out bool automaticSnapshots) && automaticSnapshots)
                {
                    dataHandlers.Add(childDisplay.Identity, CreateDataHandler(childDisplay));
                }
            }
        }

        private void SubscribeToSignals()
        {
            // Each subscription is added to one composite, so disposing it ends all four together.
            signalSubscriptions
                .AddSubscription(signalBus, (WorkbookAssociationChanged payload) => HandleWorkbookAssociationChanged(payload))
                .AddSubscription(signalBus, (WorkbookLoaded payload) => HandleWorkbookLoaded(payload))
                .AddSubscription(signalBus, (WorkbookClosed payload) => HandleWorkbookClosed(payload))
                .AddSubscription(signalBus, (WorkbookSessionsLoaded payload) => HandleWorkbookSessionsLoaded(payload));
        }
    }
}
