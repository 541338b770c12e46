/*
 * Implements one slice of the automation server's many service contracts: alarm event
 * subscriptions, time base bookkeeping, tracer control, update loop statistics, waveform display
 * parameters and workbook operations. Workbook and display calls check their arguments on the
 * calling thread, then run the rest inside CallOnMainThread, where they drive the application by
 * sending signals on signalBus; some of them also capture the signal sent back. Time bases live in
 * the shared timeBases map keyed by TimeBase.Id, and are found or created on demand and removed by
 * display or by set and session. Tracer calls forward to manager.Value. Errors go back to the
 * client as faults from FaultFactory: sender faults for bad input and receiver faults for failures
 * on the server side.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CoreWCF;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.EventArgs;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Server.Properties;
using ZenteRix.Diagnostics.Tracer;

namespace ZenteRix.Automation.Server.Services
{
    public abstract partial class AutomationServiceBase : IAlarmsService, IAutomationService, IApplicationService, IApplicationServiceWeb, IDataSourceService, IDiagnosticsService,
                                                  IDialogProviderService, IDisplayService, INumericDisplayService, IPageService, IParameterDataAccessService, IRecorderService,
                                                  ZenteRix.Automation.Api.ISessionService, ISetService, ISummaryDisplayService, ITimeBaseService, ITimeBaseServiceWeb, ITracerService,
                                                  IUpdateLoopStatisticsService, IWaveformDisplayService, IWorkbookService
    {
        #region IAlarmsService Methods

        private sealed partial class AlarmsSubscription : SubscriptionBase<IAlarmsCallbackService>
        {
            /// <summary>
            /// Source of the AlarmTriggered event that this subscription passes on to its clients.
            /// </summary>
            private readonly IAlarmsAutomationServices alarmAutomationService;

            public AlarmsSubscription(IAlarmsAutomationServices alarmAutomationService)
            {
                this.alarmAutomationService = alarmAutomationService;
            }

            /// <summary>
            /// Attaches OnAlarmTriggeredChanged; UnregisterChangeEvents detaches the same handler,
            /// so the two must stay paired or the handler would be added twice or left attached.
            /// </summary>
            protected override void RegisterChangeEvents()
            {
                alarmAutomationService.AlarmTriggered += OnAlarmTriggeredChanged;
            }

            protected override void UnregisterChangeEvents()
            {
                alarmAutomationService.AlarmTriggered -= OnAlarmTriggeredChanged;
            }

            /// <summary>
            /// Under SubscriptionLock the client count check and the detach happen together, so
            /// clients added or removed concurrently cannot interleave with them; when no clients
            /// are listed the event is left as it is.
            /// </summary>
            protected override void OnDisposeManagedResources()
            {
                lock (SubscriptionLock)
                {
                    if (Clients.Count > 0)
                    {
                        UnregisterChangeEvents();
                    }
                }
            }

            /// <summary>
            /// When a callback to a session throws, that client is dropped so later alarms are not
            /// sent to it; the exception is neither logged nor rethrown here.
            /// </summary>
            private void OnAlarmCallbackException(string sessionId, Exception ex)
            {
                TryRemoveClient(sessionId);
            }
        }

        #endregion

        #region ITimeBaseService

        /// <summary>
        /// The time base lookup runs first, so an unknown id faults with NoTimeBaseFound before the
        /// session is checked; a session that is not subscribed gets a NotSubscribed sender fault.
        /// </summary>
        public void UnsubscribeTimeBaseChanged(ObjectId timeBaseId)
        {
            TimeBaseDataBase tbData = GetTimeBaseData(timeBaseId);
            string currentSessionId = GetOperationCurrentSessionId<TimeBaseServiceFault>();
            if (!tbData.RemoveClient(currentSessionId))
            {
                throw FaultFactory.CreateSenderFault<TimeBaseServiceFault>("NotSubscribed", nameof(UnsubscribeTimeBaseChanged));
            }
        }

        /// <summary>
        /// Looks for an existing display time base whose Matches accepts this display, and creates
        /// and registers one only when none is found, so repeated calls for the same display return
        /// the same TimeBase.
        /// </summary>
        private TimeBase FindOrCreateTimebase(IDisplayViewModel display)
        {
            DisplayTimeBaseData timeBase = timeBases.Values
                .OfType<DisplayTimeBaseData>()
                .FirstOrDefault(tb => tb.Matches(display));

            if (timeBase == null)
            {
                timeBase = new DisplayTimeBaseData(display);
                timeBases.TryAdd(timeBase.TimeBase.Id, timeBase);
            }
            return timeBase.TimeBase;
        }

        /// <summary>
        /// Session counterpart of the display overload: one SessionTimeBaseData per matching
        /// composite session controller, created on first request and reused afterwards.
        /// </summary>
        private TimeBase FindOrCreateTimebase(ICompositeSessionController compositeSessionController)
        {
            SessionTimeBaseData timeBase = timeBases.Values
                .OfType<SessionTimeBaseData>()
                .FirstOrDefault(tb => tb.Matches(compositeSessionController));

            if (timeBase == null)
            {
                timeBase = new SessionTimeBaseData(compositeSessionController);
                timeBases.TryAdd(timeBase.TimeBase.Id, timeBase);
            }
            return timeBase.TimeBase;
        }

        /// <summary>
        /// Reads the duplex callback channel of the current service operation, so it only works
        /// while OperationContext.Current is set; a null channel becomes a TimeBaseCallbackExpected
        /// receiver fault.
        /// </summary>
        private static ITimeBaseCallbackService GetTimeBaseCallback()
        {
            ITimeBaseCallbackService callback = OperationContext.Current.GetCallbackChannel<ITimeBaseCallbackService>();
            if (callback == null)
            {
                throw FaultFactory.CreateReceiverFault<TimeBaseServiceFault>("TimeBaseCallbackExpected", nameof(GetTimeBaseCallback));
            }
            return callback;
        }

        /// <summary>
        /// An id that is not in the map is reported as a sender fault, so the client sees it as a
        /// bad argument rather than a server failure.
        /// </summary>
        private TimeBaseDataBase GetTimeBaseData(ObjectId timeBaseId)
        {
            if (!timeBases.TryGetValue(timeBaseId, out TimeBaseDataBase tb))
            {
                throw FaultFactory.CreateSenderFault<TimeBaseServiceFault>("NoTimeBaseFound", nameof(GetTimeBaseData));
            }
            return tb;
        }

        private void InitTimeBaseService(IComponentResolver componentResolver)
        {
        }

        /// <summary>
        /// The entry is taken out of the map before Dispose, so lookups by id cannot return a
        /// disposed time base afterwards; when no display matches, nothing happens.
        /// </summary>
        private void RemoveTimeBase(string displayIdentity)
        {
            DisplayTimeBaseData timeBase = timeBases.Values
                .OfType<DisplayTimeBaseData>()
                .FirstOrDefault(tb => tb.Matches(displayIdentity));

            if (timeBase != null)
            {
                timeBases.TryRemove(timeBase.TimeBase.Id, out _);
                timeBase.Dispose();
            }
        }

        /// <summary>
        /// Same remove-then-dispose order as the display overload, matched on the set and session
        /// identifiers.
        /// </summary>
        private void RemoveTimeBase(CompositeSessionContainerIdentifier set, CompositeSessionIdentifier session)
        {
            SessionTimeBaseData timeBase = timeBases.Values
                .OfType<SessionTimeBaseData>()
                .FirstOrDefault(tb => tb.Matches(set, session));

            if (timeBase != null)
            {
                timeBases.TryRemove(timeBase.TimeBase.Id, out _);
                timeBase.Dispose();
            }
        }

        #endregion

        #region ITracerService

        public void DisableResourceUsageMonitoring()
        {
            // Every tracer call reads manager.Value and forwards to it with the arguments
            // unchanged.
            manager.Value.DisableResourceUsageMonitoring();
        }

        public void EnableResourceUsageMonitoring(int sampleEveryMs, int resourceMonitoringIntervalInMs)
        {
            manager.Value.EnableResourceUsageMonitoring(sampleEveryMs, resourceMonitoringIntervalInMs);
        }

        public void EnableResourceUsageMonitoringWithDefaults()
        {
            // Uses a 5000 ms sampling period and a 60000 ms monitoring interval, in the same order
            // as the two-argument overload takes them.
            manager.Value.EnableResourceUsageMonitoring(5000, 60000);
        }

        public string GetEventsReport()
        {
            return manager.Value.GetEventsReport();
        }

        /// <summary>
        /// sortByIndex and sortAscending are passed through as given; this method does no range
        /// checking of its own.
        /// </summary>
        public string GetOperationsReport(int sortByIndex, bool sortAscending)
        {
            return manager.Value.GetOperationsReport(sortByIndex, sortAscending);
        }

        public string GetResourceUsageReport()
        {
            return manager.Value.GetResourceUsageReport();
        }

        public string GetThreadsReport(bool onlyActiveThreads, bool combineAllThreads)
        {
            return manager.Value.GetThreadsReport(onlyActiveThreads, combineAllThreads);
        }

        public TracerSettings GetTracerSettings()
        {
            return manager.Value.ToDto();
        }

        public void LogEvents()
        {
            manager.Value.LogEvents();
        }

        public void LogOperations(int sortByIndex, bool sortAscending)
        {
            manager.Value.LogOperations(sortByIndex, sortAscending);
        }

        public void LogResourceUsage()
        {
            manager.Value.LogResourceUsage();
        }

        public void LogThreads(bool onlyActiveThreads, bool combineAllThreads)
        {
            manager.Value.LogThreads(onlyActiveThreads, combineAllThreads);
        }

        public void RemoveAllOperations()
        {
            // Distinct with the category comparer keeps one tracer per category, so
            // RemoveAllOperations runs once per category instead of once for every tracer.
            foreach (ITracer tracer in manager.Value.Tracers.Distinct(TracerEqualityComparer.Category))
            {
                tracer.RemoveAllOperations();
            }
        }

        public void RemoveAllOperationsOfCategory(string categoryName)
        {
            // Matches Category by exact, case-sensitive string equality; an unknown category
            // matches no tracer and the call does nothing, without a fault.
            foreach (ITracer tracer in manager.Value.Tracers.Where(t => t.Category == categoryName))
            {
                tracer.RemoveAllOperations();
            }
        }

        public void RemoveOperation(string categoryName, string operationName)
        {
            // Every tracer in the category gets the call, even if none of them has an operation
            // with that name.
            foreach (ITracer tracer in manager.Value.Tracers.Where(t => t.Category == categoryName))
            {
                tracer.RemoveOperation(operationName);
            }
        }

        public void ResetAllOperations()
        {
            // Same one-tracer-per-category choice as RemoveAllOperations, but it resets the
            // operations instead of removing them.
            foreach (ITracer tracer in manager.Value.Tracers.Distinct(TracerEqualityComparer.Category))
            {
                tracer.ResetAllOperations();
            }
        }

        public void ResetAllOperationsOfCategory(string categoryName)
        {
            foreach (ITracer tracer in manager.Value.Tracers.Where(t => t.Category == categoryName))
            {
                tracer.ResetAllOperations();
            }
        }

        public void ResetOperation(string categoryName, string operationName)
        {
            foreach (ITracer tracer in manager.Value.Tracers.Where(t => t.Category == categoryName))
            {
                tracer.ResetOperation(operationName);
            }
        }

        public void SetCategoryTracingEnabled(string categoryName, bool enabled)
        {
            // Changes only the tracers of this category; the switch for all tracing at once is
            // SetTracingEnabled.
            foreach (ITracer tracer in manager.Value.Tracers.Where(t => t.Category == categoryName))
            {
                tracer.IsTracingEnabled = enabled;
            }
        }

        public void SetTracingEnabled(bool enabled)
        {
            manager.Value.IsTracingEnabled = enabled;
        }

        public void Trace(string categoryName, string text)
        {
            // Each call asks the manager for a tracer in the named category, passing true, and
            // then traces the text through it.
            manager.Value.CreateTracer<AutomationServiceBase>(categoryName, true).Trace(text);
        }

        private void InitTracerService(IComponentResolver componentResolver)
        {
        }

        #endregion

        #region IUpdateLoopStatisticsService

        public UpdateLoopStatistics Get()
        {
            // Converts the current update loop statistics into the transfer object sent to the
            // client.
            return GetUpdateLoopStats().ToDto();
        }

        public void PauseUpdateable(Guid instanceId)
        {
            GetUpdateableStats(instanceId).Pause();
        }

        public void Reset()
        {
            // Resets the overall figures and then every updateable; ResetAllUpdateables does the
            // second part only and leaves the overall figures unchanged.
            IUpdateLoopStats updateLoopStats = GetUpdateLoopStats();
            updateLoopStats.OverallStats.Reset();
            foreach (IUpdateableStats updateableStats in updateLoopStats.UpdateablesStats)
            {
                updateableStats.Reset();
            }
        }

        public void ResetAllUpdateables()
        {
            foreach (IUpdateableStats updateableStats in GetUpdateLoopStats().UpdateablesStats)
            {
                updateableStats.Reset();
            }
        }

        public void ResetUpdateable(Guid instanceId)
        {
            GetUpdateableStats(instanceId).Reset();
        }

        public void ResumeUpdateable(Guid instanceId)
        {
            GetUpdateableStats(instanceId).Resume();
        }

        public void StepUpdateable(Guid instanceId)
        {
            GetUpdateableStats(instanceId).Step();
        }

        private IUpdateableStats GetUpdateableStats(Guid instanceId)
        {
            // Searches linearly by InstanceId; an unknown id becomes a NoUpdateableFound sender
            // fault, so Pause, Reset, Resume and Step fail instead of silently doing nothing.
            IUpdateableStats updateableStats = GetUpdateLoopStats().UpdateablesStats.FirstOrDefault(u => u.InstanceId.Equals(instanceId));
            if (updateableStats == null)
            {
                throw FaultFactory.CreateSenderFault<UpdateLoopStatisticsServiceFault>("NoUpdateableFound", nameof(GetUpdateableStats));
            }
            return updateableStats;
        }

        private void InitUpdateLoopStatisticsService(IComponentResolver componentResolver)
        {
        }

        #endregion

        #region IWaveformDisplayService

        public WaveformDisplayParameter[] GetWaveformDisplayParameters(ObjectId displayId)
        {
            return CallOnMainThread(() =>
            {
                // Resolves the implementation that owns this display id on the main thread,
                // faulting with NoWaveformDisplayFound if none does, and delegates the call to it.
                IWaveformDisplayService service = GetAutomationServiceImplementation<IWaveformDisplayService, WaveformDisplayServiceFault>(displayId, "NoWaveformDisplayFound");
                return service.GetWaveformDisplayParameters(displayId);
            });
        }

        private void InitWaveformDisplayService(IComponentResolver componentResolver)
        {
        }

        #endregion

        #region IWorkbookService Methods

        public void AssociateSetToWorkbook(ObjectId setId)
        {
            CallOnMainThread(() =>
            {
                // An empty setId leaves setNumber null, which sends a SetActiveSetAssociation with
                // no set; otherwise FindSet resolves the set, faulting if it is unknown, and its
                // SetNumber is sent.
                int? setNumber = null;
                if (!setId.IsEmpty)
                {
                    ICompositeSessionContainerController container = FindSet<WorkbookServiceFault>(setId);
                    setNumber = container.SetNumber;
                }
                signalBus.Send(new SetActiveSetAssociation(setNumber));
            });
        }

        public Display CreateDisplay(string type, string name)
        {
            // The name is checked before the main thread is used, so blank names fail without any
            // UI work.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw FaultFactory.CreateSenderFault(new InvalidArgumentFault(nameof(name), Resources.NameCannotBeEmpty), "InvalidName", nameof(CreateDisplay));
            }

            return CallOnMainThread(() =>
            {
                IDisplayViewModel newDisplay = null;
                // The DisplayAdded subscription lives only while AddDisplay is sent and is
                // disposed right after it, so only a display added during that send is captured;
                // if several are raised, the last one wins.
                using (signalBus.Subscribe<DisplayAdded>(payload => { newDisplay = payload.Data; }))
                {
                    signalBus.Send(new AddDisplay(new AddDisplayArgs(type, "")));
                }

                // No DisplayAdded during the send means the display was not created, which is
                // reported as a server-side fault.
                if (newDisplay == null)
                {
                    throw FaultFactory.CreateReceiverFault<WorkbookServiceFault>("FailedToCreateDisplay", nameof(CreateDisplay));
                }

                // The display is requested with an empty name, and the requested name is set
                // afterwards as its Title.
                newDisplay.Title = name;
                return newDisplay.ToDto();
            });
        }

        public Page CreatePage(string title)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                throw FaultFactory.CreateSenderFault(new InvalidArgumentFault(nameof(title), Resources.TitleCannotBeEmpty), "InvalidTitle", nameof(CreatePage));
            }

            return CallOnMainThread(() =>
            {
                // MonitorForNewPage wraps the CreatePage signal and returns the page it produced;
                // the title is set afterwards, and the result includes the current set
                // controllers.
                IPageViewModel newPage = MonitorForNewPage<WorkbookServiceFault>(() => { signalBus.Send(new CreatePage()); });
                newPage.Title = title;
                return newPage.ToDto(sessionService.CompositeSessionContainerControllers);
            });
        }

        public Set CreateSet(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw FaultFactory.CreateSenderFault(new InvalidArgumentFault(nameof(name), Resources.NameCannotBeEmpty), "InvalidName", nameof(CreateSet));
            }

            return CallOnMainThread(() =>
            {
                // The cap is checked on the main thread before adding: with 21 sets the call adds
                // the 22nd, and the next call faults with MaximumSetsReached.
                if (sessionService.CompositeSessionContainerControllers.Count == 22)
                {
                    throw FaultFactory.CreateReceiverFault<WorkbookServiceFault>("MaximumSetsReached", nameof(CreateSet));
                }

                // The new set is created first and only then named, using the requested name as
                // its Alias.
                ICompositeSessionContainerController set = sessionService.AddCompositeSessionContainer();
                set.Alias = name;
                return set.ToDto();
            });
        }

        public Display GetActiveDisplay()
        {
            // Asks ActiveDisplayManager for the active display on the main thread and converts it
            // to its transfer object.
            return CallOnMainThread(() => ActiveDisplayManager.GetActiveDisplay().ToDto());
        }

        public Page GetActivePage()
        {
            return CallOnMainThread(() => ActivePage.ToDto(sessionService.CompositeSessionContainerControllers));
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through IWorkbookService.
        /// </summary>
        Display[] IWorkbookService.GetDisplays()
        {
            return CallOnMainThread(() => GetDisplaysOfActiveWorkbook().Select(vm => vm.ToDto()).ToArray());
        }

        public Page[] GetPages()
        {
            return CallOnMainThread(() => GetPagesOfActiveWorkbook().Select(page => page.ToDto(sessionService.CompositeSessionContainerControllers)).ToArray());
        }

        public Recorder[] GetRecorders()
        {
            return CallOnMainThread(() => workbookService.Recorders.Select(c => c.ToDto()).ToArray());
        }

        public Set[] GetSets()
        {
            return CallOnMainThread(() => sessionService.CompositeSessionContainerControllers.Select(c => c.ToDto()).ToArray());
        }

        public Workbook GetWorkbook()
        {
            // Unlike the other workbook reads, this one is not marshalled through
            // CallOnMainThread.
            return workbookService.CurrentWorkbook.ToDto();
        }

        public void LoadWorkbook(string filePath)
        {
            // Checks run in this order: a blank path gives an InvalidArgumentFault, and a missing
            // file is logged and gives FileDoesNotExist; both happen before any signal is sent.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw FaultFactory.CreateSenderFault(new InvalidArgumentFault(nameof(filePath), Resources.FilePathCannotBeEmpty), "InvalidName", nameof(LoadWorkbook));
            }

            if (!fileSystemProvider.FileExists(filePath))
            {
                LogTrace("File does not exist.");
                throw FaultFactory.CreateSenderFault<WorkbookServiceFault>("FileDoesNotExist", nameof(LoadWorkbook));
            }

            // Opens the workbook by sending OpenWorkbook on the main thread; the method does not
            // wait for or report the outcome.
            CallOnMainThread(() => { signalBus.Send(new OpenWorkbook(new OpenWorkbookDetails(filePath))); });
        }

        public void NewWorkbook(bool skipPromptToSave)
        {
            // Passes the current workbook and the caller's skipPromptToSave flag in the
            // CreateNewWorkbook signal.
            CallOnMainThread(() => { signalBus.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(workbookService.CurrentWorkbook, skipPromptToSave))); });
        }

        public void ReplaceWorkbook(string filePath)
        {
            // Validates like LoadWorkbook; the only difference is isReplaceWorkbook set to true on
            // the OpenWorkbook details.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw FaultFactory.CreateSenderFault(new InvalidArgumentFault(nameof(filePath), Resources.FilePathCannotBeEmpty), "InvalidName", nameof(ReplaceWorkbook));
            }

            if (!fileSystemProvider.FileExists(filePath))
            {
                LogTrace("File does not exist.");
                throw FaultFactory.CreateSenderFault<WorkbookServiceFault>("FileDoesNotExist", nameof(ReplaceWorkbook));
            }

            CallOnMainThread(() => { signalBus.Send(new OpenWorkbook(new OpenWorkbookDetails(filePath, isReplaceWorkbook: true))); });
        }

        public void SaveWorkbook(string filePath)
        {
            // Only blank paths are rejected here; there is no existence check, because a save
            // target need not exist yet.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw FaultFactory.CreateSenderFault(new InvalidArgumentFault(nameof(filePath), Resources.FilePathCannotBeEmpty), "InvalidName", nameof(SaveWorkbook));
            }

            CallOnMainThread(() => { signalBus.Send(new ZenteRix.Api.Signals.SaveWorkbook(new SaveWorkbookPayload(workbookService.CurrentWorkbook, false, filePath))); });
        }

        private void InitWorkbookService(IComponentResolver componentResolver)
        {
        }

        /// <summary>
        /// Static fixed set of session detail names, shared by all service instances;
        /// HashSet&lt;string&gt; with the default comparer matches these names case-sensitively.
        /// </summary>
        private static ISet<string> ReadOnlySessionDetails { get; } = new HashSet<string>
        {
            "StartTime", "EndTime", "ConnectionString", "LapCount", "State", "VersionUsedToRecord", "MinimumVersionToRead",
            "Associates", "AssociateGroup", "Key", "Identifier", "SessionType", "StateText", "TimeOfRecording", "FileSessionPath",
            "DataSourceRoot", "FriendlyName", "FunctionsSessionKey"
        };

        #endregion
    }
}
