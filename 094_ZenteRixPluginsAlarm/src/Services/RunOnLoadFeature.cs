/*
 * Decides which loaded sessions get a load-session alarm run. Sessions named in the latest
 * WorkbookSessionsQueuedForLoading signal are skipped, and so are live sessions; any other session
 * is handed to the alarm service. The check runs for a composite's first session when it loads. It
 * also runs for each session added later, through the SessionAdded handler that is attached at
 * load and detached on removal.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.Alarm.Services
{
    [ExcludeFromCodeCoverage]
    internal sealed class RunOnLoadFeature : DisposableBase, IRunOnLoadFeature
    {
        private readonly IAlarmService alarmService;
        private readonly ILogger logger;
        private readonly IList<IDisposable> subscriptions;

        /// <summary>
        /// Each workbook signal replaces this set rather than merging into it, so only the
        /// identifiers from the most recent signal are excluded.
        /// </summary>
        private HashSet<Guid> workbookSessions;

        public RunOnLoadFeature(IAlarmService alarmService,
            ISignalBus signalBus,
            ILogger logger)
        {
            this.alarmService = alarmService;
            this.logger = logger;

            workbookSessions = new HashSet<Guid> ();
            subscriptions = new[]
            {
                signalBus.Subscribe<WorkbookSessionsQueuedForLoading>(HandleWorkbookSessionsQueued)
            };
        }

        public void OnCompositeSessionLoaded(ICompositeSessionController compositeSessionController)
        {
            // The handler is attached before the checks, so later sessions are still considered
            // even when the first session is skipped.
            compositeSessionController.SessionAdded += OnSessionAdded;
            // Only the first session controller is checked here; the composite must hold at least
            // one, or the index throws.
            var identifier = compositeSessionController.SessionControllers[0].SessionModel.InstanceIdentifier;
            if (SessionLoadedWithWorkbook(identifier))
            {
                logger.Trace($"{nameof(OnCompositeSessionLoaded)} Session Loaded with Workbook. Ignore for Load Session Alarms. {identifier}");
                return;
            }

            // The workbook check comes first, so a live session that is also in the workbook set
            // is logged with the workbook reason.
            if (compositeSessionController.SessionControllers[0].State.IsLive())
            {
                logger.Trace($"{nameof(OnCompositeSessionLoaded)} Session is Live. Ignore for Load Session Alarms. {identifier}");
                return;
            }

            alarmService.EnqueueLoadSessionAlarmRun(compositeSessionController, compositeSessionController.SessionControllers[0]);
            logger.Trace($"{nameof(OnCompositeSessionLoaded)} Enqueue for Load Session Alarms {identifier}");
        }

        public void OnCompositeSessionRemoving(ICompositeSessionController compositeSessionController)
        {
            // Detaching undoes the attach in OnCompositeSessionLoaded, so sessions added to a
            // removed composite no longer trigger alarm runs.
            compositeSessionController.SessionAdded -= OnSessionAdded;
        }

        private bool SessionLoadedWithWorkbook(Guid identifier)
        {
            return workbookSessions.Contains(identifier);
        }

        private void HandleWorkbookSessionsQueued(WorkbookSessionsQueuedForLoading signal)
        {
            workbookSessions = new HashSet<Guid>(signal.InstanceIdentifiers);
        }

        private void OnSessionAdded(object sender, SessionAddedEventArgs e)
        {
            if (SessionLoadedWithWorkbook(e.SessionController.SessionModel.InstanceIdentifier))
            {
                logger.Trace($"{nameof(OnSessionAdded)} Session Loaded with Workbook. Ignore for Load Session Alarms. {e.SessionController.SessionModel.InstanceIdentifier}");
                return;
            }

            if (e.SessionController.State.IsLive())
            {
                logger.Trace($"{nameof(OnCompositeSessionLoaded)} Session is Live. Ignore for Load Session Alarms. {e.SessionController.SessionModel.InstanceIdentifier}");
                return;
            }

            // The event sender is passed on as the composite. The as cast yields null if the
            // sender is not an ICompositeSessionController.
            var compositeSessionController = sender as ICompositeSessionController;
            alarmService.EnqueueLoadSessionAlarmRun(compositeSessionController, e.SessionController);
            logger.Trace($"{nameof(OnSessionAdded)} Enqueue for Load Session Alarms {e.SessionController.Key}");
        }

        protected override void OnDisposeManagedResources()
        {
            // Disposing the signal subscription stops later workbook signals from replacing the
            // set.
            subscriptions.Dispose();
        }
    }
}
