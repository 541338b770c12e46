/*
 * Creates the session browser's view models, supplying each with the services this factory
 * received once at construction, so callers pass only the per-item data. Each call builds a new
 * instance; nothing is cached or tracked. The composite session, session sets and session set view
 * models also receive the factory itself. That lets them build further view models through the
 * same factory and the same shared services. Changing a view model constructor means changing the
 * matching call here.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Recorders;
using ZenteRix.Platform.Data.Sessions;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using System.Collections.Generic;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Plugins.SessionBrowser.Factories
{
    internal class ViewModelsFactory : IViewModelsFactory
    {
        /// <summary>
        /// Passed unchanged to every product except the recorder mapping and session sets view
        /// models.
        /// </summary>
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IFileSessionService fileSessionService;

        private readonly ILogger logger;
        /// <summary>
        /// Used for recorder mapping, both by the mapping-based composite overload and by the
        /// recorder mapping view model.
        /// </summary>
        private readonly IRecordersMappingManager recordersMappingManager;
        private readonly IRecordersService recordersService;
        private readonly ISessionBrowserController sessionBrowserController;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Used only for session set view models, as are the live session load manager, the load
        /// request factory and the data source service.
        /// </summary>
        private readonly IDialogProvider dialogProvider;
        private readonly ILiveSessionLoadManager liveSessionLoadManager;
        private readonly IWorkbookService workbookService;
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly ISessionSummaryService sessionSummaryService;
        private readonly IDataSourceService dataSourceService;
        

        /// <summary>
        /// Stores each service for later hand-off; nothing is created or called here.
        /// </summary>
        public ViewModelsFactory(ISignalBus signalBus,
                                 IDialogProvider dialogProvider,
                                 ILiveSessionLoadManager liveSessionLoadManager,
                                 ISessionService sessionService,
                                 ISessionBrowserController sessionBrowserController,
                                 IRecordersService recordersService,
                                 IRecordersMappingManager recordersMappingManager,
                                 IWorkbookService workbookService,
                                 ILogger logger,
                                 IDispatcherSchedulerProvider dispatcherSchedulerProvider,
                                 IFileSessionService fileSessionService,
                                 ISessionLoadRequestFactory sessionLoadRequestFactory,
                                 ISessionSummaryService sessionSummaryService,
                                 IDataSourceService dataSourceService)
        {
            this.signalBus = signalBus;
            this.dialogProvider = dialogProvider;
            this.liveSessionLoadManager = liveSessionLoadManager;
            this.sessionService = sessionService;
            this.sessionBrowserController = sessionBrowserController;
            this.recordersService = recordersService;
            this.workbookService = workbookService;
            this.logger = logger;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.fileSessionService = fileSessionService;
            this.recordersMappingManager = recordersMappingManager;
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.sessionSummaryService = sessionSummaryService;
            this.dataSourceService = dataSourceService;
        }

        /// <summary>
        /// Takes the parent session view model alongside the associated detail. Unlike the
        /// composite overloads, this view model gets no factory reference.
        /// </summary>
        public AssociatedSessionViewModel CreateAssociatedSessionViewModel(ISessionSummary sessionSummary, IExtendedAssociateDetail associatedDetail, SessionViewModel parentSessionViewModel)
        {
            return new AssociatedSessionViewModel(sessionSummary, associatedDetail, signalBus, parentSessionViewModel, dispatcherSchedulerProvider);
        }

        /// <summary>
        /// Builds a composite from a session summary together with the associated summaries to load
        /// with it.
        /// </summary>
        public ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, ISessionSummary sessionSummary, IList<ISessionSummary> associatedToLoad)
        {
            return new CompositeSessionViewModel(compositeSessionContainerController, sessionSummary, associatedToLoad, recordersService, logger, signalBus, this, fileSessionService, dispatcherSchedulerProvider, sessionSummaryService);
        }

        /// <summary>
        /// Wraps an existing composite session controller. The flag for adding recorders from this
        /// composite is passed straight through.
        /// </summary>
        public ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController, bool canAddRecorderFromCompositeSession)
        {
            return new CompositeSessionViewModel(compositeSessionContainerController, compositeSessionController, canAddRecorderFromCompositeSession, recordersService, logger, signalBus, this, fileSessionService, dispatcherSchedulerProvider, sessionSummaryService);
        }

        /// <summary>
        /// Builds a composite from a recorder mapping; it is the only composite overload that also
        /// receives the recorders mapping manager.
        /// </summary>
        public ICompositeSessionViewModel CreateCompositeSessionViewModel(ICompositeSessionContainerController compositeSessionContainerController, RecorderMappingModel recorderMapping)
        {
            return new CompositeSessionViewModel(compositeSessionContainerController, recordersService, logger, signalBus, this, fileSessionService,
                                                 recordersMappingManager, dispatcherSchedulerProvider, sessionSummaryService, recorderMapping);
        }

        /// <summary>
        /// Returns a RecorderMappingViewModel built from the recorder, its mapping model, both
        /// identifiers and the mapping manager.
        /// </summary>
        public RecorderMappingViewModel CreateRecorderBehaviourViewModel(IRecorder recorder, RecorderMappingModel model, 
                                                                         CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier)
        {
            return new RecorderMappingViewModel(recorder, model, compositeSessionContainerIdentifier, compositeSessionIdentifier, recordersMappingManager);
        }

        /// <summary>
        /// Returns a SessionSetsViewModel, which receives this factory along with the session,
        /// browser controller and workbook services.
        /// </summary>
        public ISessionSetsViewModel CreateSessionContainersViewModel()
        {
            return new SessionSetsViewModel(this, sessionService, signalBus, sessionBrowserController, workbookService, logger);
        }

        /// <summary>
        /// Returns a SessionSetViewModel for one container controller; it takes the widest set of
        /// services of any view model made here.
        /// </summary>
        public ISessionSetViewModel CreateSessionContainerViewModel(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return new SessionSetViewModel(signalBus,logger, workbookService, dialogProvider, liveSessionLoadManager, recordersService, dispatcherSchedulerProvider, compositeSessionContainerController, sessionBrowserController, this, sessionService,sessionLoadRequestFactory, dataSourceService);
        }

        /// <summary>
        /// The lightest product here: only the dispatcher provider, the session controller and the
        /// signal bus.
        /// </summary>
        public SessionViewModel CreateSessionViewModel(ISessionController sessionController)
        {
            return new SessionViewModel(dispatcherSchedulerProvider, sessionController, signalBus);
        }
    }
}
