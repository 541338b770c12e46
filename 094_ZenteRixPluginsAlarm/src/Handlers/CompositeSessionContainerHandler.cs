/*
 * Connects composite session containers to alarm processing. For each added container it resolves
 * and initialises a new parameter set provider, puts it in the alarm provider store and hooks the
 * container's parameter, load and removing events. The first load of a session key registers it in
 * the loaded-session store, hands it to the run-on-load feature and watches its end time, so a
 * prelim session queues a live alarm run on each end-time change. Every load and every parameter
 * change refreshes the alarm parameters. A removed container drops its providers, and a removed
 * session has its hooks undone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class CompositeSessionContainerHandler : IDisposable
    {
        private readonly IAlarmParameterService alarmParameterService;
        private readonly IComponentResolver componentResolver;
        private readonly ISessionService sessionService;
        private readonly IAlarmParameterSetProviderStore store;
        /// <summary>
        /// Holds the two bus subscriptions, which Dispose releases together.
        /// </summary>
        private readonly IList<IDisposable> subscriptions;
        private readonly IWorkbookService workbookService;
        private readonly IRunOnLoadFeature runOnLoadFeature;
        private readonly ILoadedCompositeSessionStore loadedCompositeSessionsStore;

        public CompositeSessionContainerHandler(ISignalBus signalBus , IAlarmParameterSetProviderStore store , IComponentResolver componentResolver , IWorkbookService workbookService , ISessionService sessionService , IAlarmService alarmService , IAlarmParameterService alarmParameterService , IRunOnLoadFeature runOnLoadFeature, ILoadedCompositeSessionStore loadedCompositeSessionsStore)
        {
            this.store              = store;
            this.componentResolver  = componentResolver;
            this.workbookService    = workbookService;
            this.sessionService     = sessionService;
            AlarmService            = alarmService;
            this.alarmParameterService = alarmParameterService;
            this.runOnLoadFeature      = runOnLoadFeature;
            this.loadedCompositeSessionsStore = loadedCompositeSessionsStore;

            subscriptions = new[]
                            {
                                signalBus.Subscribe<CompositeSessionContainerAdded>(HandleCompositeSessionContainerAdded) ,
                                signalBus.Subscribe<CompositeSessionContainerRemoved>(HandleCompositeSessionContainerRemoved)
                            };
        }

        public IAlarmService AlarmService { get; }

        public void Dispose()
        {
            subscriptions.Dispose();
            // Dispose also disposes the injected run-on-load feature.
            runOnLoadFeature.Dispose();
        }

        private void HandleCompositeSessionContainerAdded(CompositeSessionContainerAdded signal)
        {
            var paramSetProvider = componentResolver.Resolve<IParameterSetProvider>();
            // Initialise runs before the container and the parameter limit are assigned.
            paramSetProvider.Initialise(new ScopeIdentity("CompositeSessionContainerHandler") , workbookService.CurrentWorkbook , null);

            paramSetProvider.CompositeSessionContainerController = signal.Data.CompositeSessionContainer;
            // Caps this provider at 1000 parameters.
            paramSetProvider.MaximumNumberOfParameters           = 1000;

            // Stored so that HandleCompositeSessionContainerRemoved can later find it by container
            // instance id.
            store.Add(paramSetProvider);

            signal.Data.CompositeSessionContainer.ParametersChanged         += OnParametersChanged;
            signal.Data.CompositeSessionContainer.CompositeSessionLoaded += OnCompositeSessionLoaded;
            signal.Data.CompositeSessionContainer.CompositeSessionRemoving += OnCompositeSessionRemoving;
        }

        private void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved signal)
        {
            // Matches on the container's instance id; ToList takes a snapshot first, so removing
            // from the store does not change the sequence being enumerated. Every matching
            // provider is removed, not just the first.
            foreach (IParameterSetProvider parameterSetProvider in store.Elements.Where(x => x.CompositeSessionContainerController.InstanceIdentifier.Equals(signal.Data.InstanceIdentifier))
                                                                        .ToList())
            {
                store.Remove(parameterSetProvider);
            }
        }
        private void OnCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            // A false result means this key is already registered, so the run-on-load call and
            // end-time hook are not repeated and OnEndTimeChanged is never attached twice;
            // parameters are still refreshed either way.
            var added = loadedCompositeSessionsStore.TryAdd(e.CompositeSessionController.Key);
            if (added)
            {
                runOnLoadFeature.OnCompositeSessionLoaded(e.CompositeSessionController);
                e.CompositeSessionController.EndTimeChanged += OnEndTimeChanged;
            }

            alarmParameterService.RefreshParameters(e.CompositeSessionContainerController.InstanceIdentifier , e.CompositeSessionController.InstanceIdentifier);
        }

        private void OnCompositeSessionRemoving(object sender , CompositeSessionRemovedEventArgs e)
        {
            // Both the container and the session are looked up by session key; if either is
            // missing, there is nothing to undo.
            ICompositeSessionContainerController? container = sessionService.GetCompositeSessionContainerController(e.CompositeSessionKey);
            if (container is null)
            {
                return;
            }

            ICompositeSessionController? session = container.GetCompositeSession(e.CompositeSessionKey);
            if (session != null)
            {
                // Undoes OnCompositeSessionLoaded in reverse order; removing the key lets a later
                // load of the same session register and hook again.
                session.EndTimeChanged -= OnEndTimeChanged;
                runOnLoadFeature.OnCompositeSessionRemoving(session);
                loadedCompositeSessionsStore.TryRemove(session.Key);
            }
        }

        private void OnEndTimeChanged(object sender , EventArgs e)
        {
            // The sender must be the session controller, otherwise the cast throws; for non-prelim
            // sessions, an end-time change does nothing here.
            var session = (ICompositeSessionController)sender;

            if (session.State == SessionState.Prelim)
            {
                // If it's prelim, we run the alarms as soon as it gets loaded.
                // If it's not prelim, we wait until it loads in.
                AlarmService.EnqueueLiveAlarmRun(session);
            }
        }

        private void OnParametersChanged(object sender , CompositeSessionControllerEventArgs e)
        {
            // The same refresh that runs on session load, keyed by the container and session
            // instance ids.
            alarmParameterService.RefreshParameters(e.CompositeSessionContainerController.InstanceIdentifier , e.CompositeSessionController.InstanceIdentifier);
        }
    }
}
