/*
 * Drives a three-level cascading selection: composite session container, then a composite session
 * in it, then a session in that. Changing the selection at one level rebuilds the collection below
 * it and selects its first entry, so a new container ripples down to SelectedSession and raises
 * SelectedSessionChanged. Container add and remove signals from the signal bus rebuild the
 * container list directly. Add and remove events from the selected container or composite session
 * rebuild only the level below, scheduled on the dispatcher. Handlers are moved from the old
 * selection to the new one, so only the current container and composite session are observed.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;

using ZenteRix.Api;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal sealed class SessionSelectorViewModel: ViewModelBase, ISessionSelectorViewModel, IDisposable
    {
        /// <summary>
        /// Supplies the dispatcher on which refreshes triggered by controller events are scheduled.
        /// </summary>
        readonly IDispatcherSchedulerProvider schedulerProvider;
        readonly ISessionService sessionService;

        ICompositeSessionViewModel selectedCompositeSession;
        ICompositeSessionContainerViewModel selectedCompositeSessionContainer;
        ISessionController selectedSession;

        public SessionSelectorViewModel(ISessionService sessionService, ISignalBus signalBus, IDispatcherSchedulerProvider schedulerProvider)
        {
            this.sessionService = sessionService;
            this.schedulerProvider = schedulerProvider;

            this.CompositeSessionContainers = new DeferredNotificationObservableCollection<ICompositeSessionContainerViewModel>();
            this.SelectedCompositeSessionContainerCompositeSessions = new DeferredNotificationObservableCollection<ICompositeSessionViewModel>();
            this.SelectedCompositeSessionSessions = new DeferredNotificationObservableCollection<ISessionController>();

            // Both subscriptions are stored in Disposables. Unlike the controller events, these
            // signals refresh immediately with no scheduling.
            this.Disposables.Add(signalBus.Subscribe<CompositeSessionContainerAdded>(this.HandleCompositeSessionContainerAdded));
            this.Disposables.Add(signalBus.Subscribe<CompositeSessionContainerRemoved>(this.HandleCompositeSessionContainerRemoved));

            // The initial cascade runs inside the constructor, so no handler can be attached yet
            // to receive the first SelectedSessionChanged.
            this.RefreshCompositeSessionContainers();
        }

        public event EventHandler<SelectedSessionChangedEventArgs> SelectedSessionChanged;

        public IDeferredNotificationObservableCollection<ICompositeSessionContainerViewModel> CompositeSessionContainers { get; }

        public ICompositeSessionViewModel SelectedCompositeSession
        {
            get => this.selectedCompositeSession;
            set
            {
                // Handlers on the old composite session are removed before the field is replaced,
                // so events from a deselected composite session no longer trigger refreshes.
                if (this.selectedCompositeSession != null)
                {
                    this.selectedCompositeSession.Controller.SessionAdded -= this.HandleCompositeSessionSessionAdded;
                    this.selectedCompositeSession.Controller.SessionRemoved -= this.HandleCompositeSessionSessionRemoved;
                }

                this.selectedCompositeSession = value;

                if (this.selectedCompositeSession != null)
                {
                    this.selectedCompositeSession.Controller.SessionAdded += this.HandleCompositeSessionSessionAdded;
                    this.selectedCompositeSession.Controller.SessionRemoved += this.HandleCompositeSessionSessionRemoved;
                }

                // Runs even when the same value is assigned again, so SelectedSession is reset to
                // the first session each time. This property's own notification is raised only
                // after that cascade.
                this.RefreshSelectedCompositeSessionSessions();

                this.NotifyPropertyChanged(nameof(this.SelectedCompositeSession));
            }
        }
        public ICompositeSessionContainerViewModel SelectedCompositeSessionContainer
        {
            get => this.selectedCompositeSessionContainer;
            set
            {
                // Same detach-then-attach pattern as SelectedCompositeSession, applied to the
                // container's composite-session events.
                if (this.selectedCompositeSessionContainer != null)
                {
                    this.selectedCompositeSessionContainer.Controller.CompositeSessionAdded -= this.HandleCompositeSessionContainerCompositeSessionAdded;
                    this.selectedCompositeSessionContainer.Controller.CompositeSessionRemoved -= this.HandleCompositeSessionContainerCompositeSessionRemoved;
                }

                this.selectedCompositeSessionContainer = value;

                if (this.selectedCompositeSessionContainer != null)
                {
                    this.selectedCompositeSessionContainer.Controller.CompositeSessionAdded += this.HandleCompositeSessionContainerCompositeSessionAdded;
                    this.selectedCompositeSessionContainer.Controller.CompositeSessionRemoved += this.HandleCompositeSessionContainerCompositeSessionRemoved;
                }

                this.RefreshSelectedCompositeSessionContainerCompositeSessions();

                this.NotifyPropertyChanged(nameof(this.SelectedCompositeSessionContainer));
            }
        }
        public IDeferredNotificationObservableCollection<ICompositeSessionViewModel> SelectedCompositeSessionContainerCompositeSessions { get; }
        public IDeferredNotificationObservableCollection<ISessionController> SelectedCompositeSessionSessions { get; }
        public ISessionController SelectedSession
        {
            get => this.selectedSession;
            set
            {
                // There is no equality check, so every assignment raises both PropertyChanged and
                // SelectedSessionChanged. A refresh therefore fires twice: once with null and once
                // with the first session.
                this.selectedSession = value;
                this.NotifyPropertyChanged(nameof(this.SelectedSession));
                this.SelectedSessionChanged?.Invoke(this, new SelectedSessionChangedEventArgs(this.selectedSession));
            }
        }

        void HandleCompositeSessionContainerAdded(CompositeSessionContainerAdded signal)
        {
            this.RefreshCompositeSessionContainers();
        }
        void HandleCompositeSessionContainerCompositeSessionAdded(object sender, CompositeSessionAddedEventArgs args)
        {
            this.HandleCompositeSessionContainerCompositeSessionAddedOrRemoved(args.CompositeSessionContainerInstanceIdentifier);
        }
        void HandleCompositeSessionContainerCompositeSessionAddedOrRemoved(CompositeSessionContainerIdentifier compositeSessionContainerInstanceId)
        {
            // An event from a container other than the selected one is ignored. With no container
            // selected, the refresh is still scheduled.
            if (this.SelectedCompositeSessionContainer != null && compositeSessionContainerInstanceId != this.SelectedCompositeSessionContainer.Controller.InstanceIdentifier)
            {
                return;
            }

            // The refresh is scheduled rather than run inline. It reads whatever container is
            // selected when it runs, which may differ from the one that raised the event.
            Scheduler.Schedule(this.schedulerProvider.Dispatcher, this.RefreshSelectedCompositeSessionContainerCompositeSessions);
        }
        void HandleCompositeSessionContainerCompositeSessionRemoved(object sender, CompositeSessionRemovedEventArgs args)
        {
            this.HandleCompositeSessionContainerCompositeSessionAddedOrRemoved(args.CompositeSessionContainerInstanceIdentifier);
        }
        void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved obj)
        {
            this.RefreshCompositeSessionContainers();
        }

        void HandleCompositeSessionSessionAdded(object sender, SessionAddedEventArgs args)
        {
            // The sender is cast to ICompositeSessionController to get the identifier of the
            // composite session that changed. The event args are not used.
            this.HandleCompositeSessionSessionAddedOrRemoved(((ICompositeSessionController)sender).InstanceIdentifier);
        }

        void HandleCompositeSessionSessionAddedOrRemoved(CompositeSessionIdentifier compositeSessionInstanceId)
        {
            if (this.SelectedCompositeSession != null && this.SelectedCompositeSession.Controller.InstanceIdentifier != compositeSessionInstanceId)
            {
                return;
            }

            Scheduler.Schedule(this.schedulerProvider.Dispatcher, this.RefreshSelectedCompositeSessionSessions);
        }
        void HandleCompositeSessionSessionRemoved(object sender, SessionRemovedEventArgs args)
        {
            this.HandleCompositeSessionSessionAddedOrRemoved(((ICompositeSessionController)sender).InstanceIdentifier);
        }

        void RefreshCompositeSessionContainers()
        {
            // Clearing the selection first detaches the old container's handlers and empties the
            // lower levels. This matters because new wrapper view models are created on every
            // rebuild.
            this.SelectedCompositeSessionContainer = null;

            this.CompositeSessionContainers.Clear();

            foreach (var compositeSessionContainerController in this.sessionService.CompositeSessionContainerControllers)
            {
                this.CompositeSessionContainers.Add(new CompositeSessionContainerViewModel(compositeSessionContainerController));
            }

            // FirstOrDefault gives null for an empty list, which leaves both lower levels cleared
            // and SelectedSession null.
            this.SelectedCompositeSessionContainer = this.CompositeSessionContainers.FirstOrDefault();
        }
        void RefreshSelectedCompositeSessionContainerCompositeSessions()
        {
            this.SelectedCompositeSession = null;

            this.SelectedCompositeSessionContainerCompositeSessions.Clear();

            if (this.selectedCompositeSessionContainer == null)
            {
                return;
            }

            foreach (var compositeSessionController in this.selectedCompositeSessionContainer.Controller.CompositeSessions)
            {
                this.SelectedCompositeSessionContainerCompositeSessions.Add(new CompositeSessionViewModel(compositeSessionController));
            }

            this.SelectedCompositeSession = this.SelectedCompositeSessionContainerCompositeSessions.FirstOrDefault();
        }
        void RefreshSelectedCompositeSessionSessions()
        {
            this.SelectedSession = null;

            this.SelectedCompositeSessionSessions.Clear();

            if (this.selectedCompositeSession == null)
            {
                return;
            }

            // Session controllers are added as they are, without wrapper view models, unlike the
            // two upper levels.
            foreach (var session in this.selectedCompositeSession.Controller.SessionControllers)
            {
                this.SelectedCompositeSessionSessions.Add(session);
            }
            this.SelectedSession = this.SelectedCompositeSessionSessions.FirstOrDefault();
        }
    }
}
