/*
 * Exposes session-level automation calls on a composite session: listing its sessions, reading its
 * time base, removing transient data and session details, setting a compare offset, and appending
 * sessions from a data source. Most calls look up the composite session with FindCompositeSession
 * inside CallOnMainThread, then return a DTO, send a signal on signalBus, or hand off to
 * transientDataService. Both append paths read every session summary from the data source and keep
 * those whose file path the caller listed. The associate variant also adds one associate after
 * each kept summary. Each kept summary becomes a load request queued through sessionService.
 * Failures reach the caller as faults built by FaultFactory.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Signals.Messages;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Server.Internal.Services;
using ZenteRix.Platform.Services;

namespace ZenteRix.Automation.Server.Services;

public abstract partial class AutomationServiceBase : IAlarmsService, IAutomationService, IApplicationService, IApplicationServiceWeb, IDataSourceService, IDiagnosticsService, IDialogProviderService, IDisplayService, INumericDisplayService, IPageService, IParameterDataAccessService, IRecorderService, ZenteRix.Automation.Api.ISessionService, ISetService, ISummaryDisplayService, ITimeBaseService, ITimeBaseServiceWeb, ITracerService, IUpdateLoopStatisticsService, IWaveformDisplayService, IWorkbookService
{




    /// <summary>
    /// Each session controller of the composite session becomes one DTO, in the order
    /// SessionControllers yields them; the lookup and the mapping both run on the main thread.
    /// </summary>
    public Session[] GetSessions(SessionId sessionId)
    {
        return CallOnMainThread(() =>
            FindCompositeSession<SessionServiceFault>(sessionId).SessionControllers.Select((sc) => sc.ToDto()).ToArray()
        );
    }

    /// <summary>
    /// The time base comes from FindOrCreateTimebase for the composite session, so both the lookup
    /// and any creation happen on the main thread.
    /// </summary>
    public TimeBase GetSessionTimeBase(SessionId sessionId)
    {
        return CallOnMainThread(() =>
        {
            ICompositeSessionController csc = FindCompositeSession<SessionServiceFault>(sessionId);

            return FindOrCreateTimebase(csc);
        });
    }

    public void RemoveDataFromTransientParameter(SessionId sessionId, string parameterIdentifier)
    {
        // Only the lookup is marshalled to the main thread; the removal below then runs on the
        // calling thread, and a false result from transientDataService becomes a receiver fault.
        ICompositeSessionController csc = CallOnMainThread(() =>
        {
            return FindCompositeSession<SessionServiceFault>(sessionId);
        });

        if (!transientDataService.RemoveData(csc, parameterIdentifier))
        {
            throw FaultFactory.CreateReceiverFault<SessionServiceFault>(nameof(Properties.Resources.DataNotRemoved), nameof(this.RemoveDataFromTransientParameter));
        }
    }

    public void RemoveSessionDetail(SessionId sessionId, string name)
    {
        // Blank or whitespace-only names are rejected as a sender fault before any session lookup
        // happens.
        if (string.IsNullOrWhiteSpace(name))
        {
            throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault(nameof(name), Properties.Resources.NameCannotBeEmpty), "InvalidName", nameof(this.RemoveSessionDetail));
        }

        // Names in ReadOnlySessionDetails are refused even if the detail exists.
        if (ReadOnlySessionDetails.Contains(name))
        {
            throw FaultFactory.CreateSenderFault<SessionServiceFault>(nameof(Properties.Resources.ReadOnlySessionDetail), nameof(this.RemoveSessionDetail));
        }

#pragma warning disable CS8629 // Nullable value type may be null.
        // The lambda yields a bool?: null when the composite session has no session controllers,
        // otherwise RemoveProperty's result on the first controller's summary only. The lifted
        // negation then decides: true gives false (no fault), false gives true (fault), and null
        // stays null, which ?? turns into true, so an empty session also faults.
        if (!CallOnMainThread(() => FindCompositeSession<SessionServiceFault>(sessionId).SessionControllers.FirstOrDefault()?.SessionSummary.RemoveProperty(name, true)) ?? true)
#pragma warning restore CS8629 // Nullable value type may be null.
        {
            throw FaultFactory.CreateReceiverFault<SessionServiceFault>(nameof(Properties.Resources.FailedToRemoveSessionDetail), nameof(this.RemoveSessionDetail));
        }
    }

    public void RemoveTransientParameter(SessionId sessionId, string parameterIdentifier)
    {
        // Same split as RemoveDataFromTransientParameter: main-thread lookup, then removal of the
        // parameter itself on the calling thread, with false reported as a receiver fault.
        ICompositeSessionController csc = CallOnMainThread(() =>
        {
            return FindCompositeSession<SessionServiceFault>(sessionId);
        });

        if (!transientDataService.RemoveParameter(csc, parameterIdentifier))
        {
            throw FaultFactory.CreateReceiverFault<SessionServiceFault>(nameof(Properties.Resources.ParameterNotRemoved), nameof(this.RemoveTransientParameter));
        }
    }

    public async Task AppendSessionsAsync(ZenteRix.Api.Data.DataSource.IDataSource dataSource, SessionId sessionId, string[] filePaths)
    {
        try
        {
            // A fresh progress status object is created for each call and passed to the summary
            // query, which uses no filter expression and cannot be cancelled.
            IProgressSessionProcessingStatusUpdate progressStatus = progressSessionProcessingStatusUpdateFactory.Create();
            IReadOnlyCollection<ISessionSummary> sessionSummaries
                = await dataSource.GetSessionSummariesAsync(expression: null,
                                                            cancellationToken: CancellationToken.None,
                                                            progressStatus);

            // Summaries whose path is not in filePaths are dropped without error, so a list that
            // matches nothing queues nothing and still returns normally.
            IList<ISessionSummary> sessionSummariesToProcess = GetSessionSummariesToProcess(sessionSummaries, filePaths);

            // No versions are passed, so every load context is built without a version.
            QueueAppendSessionRequests(sessionId, sessionSummariesToProcess);
        }
        catch (OperationCanceledException)
        {

        }
        catch(Exception ex) 
        {
            // Any other exception is logged and replaced by one AppendAsyncFatalError receiver
            // fault, including faults raised while queuing; requests queued before the failure
            // stay queued.
            logger.Error("AppendSessionsAsync Fatal Error", ex);
            throw FaultFactory.CreateReceiverFault<SessionServiceFault>(nameof(Properties.Resources.AppendAsyncFatalError), nameof(this.AppendSessionsAsync));
        }
    }

    public void SetCompareOffset(SessionId compositeSessionId, double value)
    {
        CallOnMainThread(() =>
        {
            // The set is looked up before the composite session, so a bad set id is reported
            // before the session id is checked.
            ICompositeSessionContainerController collectionCSC = FindSet<SessionServiceFault>(compositeSessionId.Set);
            ICompositeSessionController compositeSessionController = FindCompositeSession<SessionServiceFault>(compositeSessionId);

            // An offset cannot be applied to the primary session; the call is rejected as a sender
            // fault.
            if (compositeSessionController.IsPrimary)
            {
                throw FaultFactory.CreateSenderFault<SessionServiceFault>(nameof(Properties.Resources.InvalidPrimarySession), nameof(this.SetCompareOffset));
            }

            // The signal carries the container, the composite session and the raw offset value.
            signalBus.Send(new TimelineSessionOffsetSignal(new SessionOffsetMessage(collectionCSC, compositeSessionController, value)));
        });
    }

    public async Task AppendSessionsWithAssociatesAsync(ZenteRix.Api.Data.DataSource.IDataSource dataSource, SessionId sessionId, string[] filePaths, long[] versions)
    {
        try
        {
            IProgressSessionProcessingStatusUpdate progressStatus = progressSessionProcessingStatusUpdateFactory.Create();
            IReadOnlyCollection<ISessionSummary> allSessionSummaries 
                = await dataSource.GetSessionSummariesAsync(expression: null,
                                                            cancellationToken: CancellationToken.None,
                                                            progressStatus);

            IList<ISessionSummary> sessionSummaries = GetSessionSummariesToProcess(allSessionSummaries, filePaths);

            // versions pairs by position with the filtered summaries, which follow the data
            // source's order rather than filePaths order. The fault thrown here is caught by the
            // general handler below, so callers receive AppendAsyncFatalError.
            if (sessionSummaries.Count != versions.Length)
            {
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>(nameof(Properties.Resources.AppendSessionsWithAssociatesAsyncSummariesWithAssociationsDoNotMatchNumberOfVersions), nameof(this.AppendSessionsWithAssociatesAsync));
            }

            List<ISessionSummary> associatedSessionSummaries = new List<ISessionSummary>();

            int i = 0;

            // Each kept summary is added first and its associate right after it. For summaries A
            // and B with versions [0, 3] the list is A, A's highest-version associate, B, B's
            // version-3 associate. A summary whose associate is missing stays in alone.
            foreach (ISessionSummary sessionSummary in sessionSummaries)
            {
                associatedSessionSummaries.Add(sessionSummary);

                // A version of 0 selects the associate with the highest Version, which is null
                // when there are none; any other value needs an exact Version match.
                IExtendedAssociateDetail? extendedAssociateDetail = versions[i] == 0 ?
                                                                        sessionSummary.ExtendedAssociates.MaxBy(x => x.Version) :
                                                                        sessionSummary.ExtendedAssociates.FirstOrDefault(x => x.Version == versions[i]);

                if (extendedAssociateDetail == null)
                {
                    LogError($"Automation API - AppendSessionsWithAssociates : Can not find Associate Session to Load");
                    // The index is advanced on every path so versions[i] stays aligned with the
                    // current summary.
                    i++;
                    continue;
                }

                // The associate is searched among all summaries, not just the filtered ones, so
                // its file need not be listed in filePaths.
                ISessionSummary? associateSessionSummary = allSessionSummaries.FirstOrDefault(x => extendedAssociateDetail.SessionKey == x.Key);

                if(associateSessionSummary == null)
                {
                    LogError($"Automation API - AppendSessionsWithAssociates : Can not find Associate Session to Load with version {versions[i]}");
                    i++;
                    continue;
                }

                associatedSessionSummaries.Add(associateSessionSummary);
                i++;
            }

            // versions is not forwarded; version selection has already happened above, so contexts
            // are created without a version.
            QueueAppendSessionRequests(sessionId, associatedSessionSummaries);
        }
        catch (OperationCanceledException)
        {

        }
        catch (Exception ex)
        {
            logger.Error("AppendSessionsAsync fatal error", ex);
            throw FaultFactory.CreateReceiverFault<SessionServiceFault>(nameof(Properties.Resources.AppendAsyncFatalError), nameof(this.AppendSessionsWithAssociatesAsync));
        }
    }

    /// <summary>
    /// Output keeps the source order. Summaries with a null or empty FileSessionPath are skipped.
    /// Paths match by exact, case-sensitive string equality. Repeating a path in filePaths adds
    /// nothing extra, but several summaries sharing one path are all included.
    /// </summary>
    private IList<ISessionSummary> GetSessionSummariesToProcess(IEnumerable<ISessionSummary> sessionSummaries, string[] filePaths)
    {
        List<ISessionSummary> toProcess = new List<ISessionSummary>();

        foreach (ISessionSummary sessionSummary in sessionSummaries)
        {
            if (!string.IsNullOrEmpty(sessionSummary.FileSessionPath) && filePaths.Contains(sessionSummary.FileSessionPath))
            {
                toProcess.Add(sessionSummary);
            }
        }

        return toProcess;
    }

    private void InitSessionService(IComponentResolver componentResolver)
    {
        // get imports
        transientDataService = componentResolver.Resolve<ZenteRix.Api.Data.ITransientDataService>();
        sessionEventService = componentResolver.Resolve<ISessionEventService>();

        // create stuff
        associateFilterer = new ZenteRix.Automation.Server.Internal.Services.AssociateFilterer();
        // The context factory receives the logger and the associate filterer created just above,
        // so this order matters.
        sessionLoadRequestContextFactory = new ZenteRix.Automation.Server.Internal.Services.SessionLoadRequestContextFactory(logger, associateFilterer);

        // The current logger and sessionService are passed in here, so those fields need to be
        // assigned before this initializer runs.
        inputValidationServiceForSqlRaceSessions = new ZenteRix.Automation.Server.Internal.Services.InputValidationServiceForSqlRaceSessions(logger, sessionService);
    }

    private void QueueAppendSessionRequests(SessionId sessionId, IEnumerable<ISessionSummary> sessionSummaries, long[]? versions = null)
    {
        // The index counts every summary, including those skipped for a null context, so
        // versions[i] stays tied to the summary's position. When versions is given, it must be at
        // least as long as the sequence.
        int i = 0;

        foreach (ISessionSummary sessionSummary in sessionSummaries)
        {
            ISessionLoadRequestContext context = CreateSessionLoadRequestContext(sessionSummary, versions, i);

            // A null context skips the summary silently instead of faulting.
            if (context != null)
            {
                QueueSessionLoadRequest(sessionId, sessionSummary, context);
            }

            i++;
        }
    }

    private ISessionLoadRequestContext CreateSessionLoadRequestContext(ISessionSummary sessionSummary, long[] versions, int index)
    {
        if (versions != null)
        {
            // With versions present the factory gets the version at the summary's position;
            // otherwise the overload without a version is used.
            return this.sessionLoadRequestContextFactory.Create(sessionSummary, versions[index]);
        }

        return this.sessionLoadRequestContextFactory.Create(sessionSummary);
    }

    private void QueueSessionLoadRequest(SessionId sessionId, ISessionSummary sessionSummary, ISessionLoadRequestContext context)
    {
        // The set part of the id becomes the container identifier and the composite-session part
        // becomes the composite session identifier of the request.
        Guid containerInstanceIdentifier = (Guid)sessionId.Set;
        Guid compositeSessionInstanceIdentifier = (Guid)sessionId.CompositeSession;

        // The request opens the session in the timeline and uses the default request group
        // identifier.
        ZenteRix.Api.Data.Workflows.ISessionLoadRequest sessionLoadRequest = this.sessionLoadRequestFactory.Create(new CompositeSessionContainerIdentifier(containerInstanceIdentifier),
                                                                                      new CompositeSessionIdentifier(compositeSessionInstanceIdentifier),
                                                                                      sessionSummary,
                                                                                      context,
                                                                                      SessionLoadStrategy.OpenInTimeline,
                                                                                      requestGroupIdentifier: default);

        // An empty view-type list is passed, so no specific views are requested.
        bool queued = this.sessionService.QueueSessionLoadRequest(sessionLoadRequest, viewTypes: new List<string>());

        if (!queued)
        {
            // A refused request faults immediately, which stops the caller's loop; earlier
            // summaries in the same batch remain queued.
            throw FaultFactory.CreateReceiverFault<SessionServiceFault>(nameof(Properties.Resources.QueueAppendSessionRequestFailed), nameof(this.QueueSessionLoadRequest));
        }
    }
}
