/*
 * Represents a session row backed by a live ISessionController. The controller's summary is handed
 * to the base class, and each detail change the controller raises is written into that summary. On
 * a state change, a whole-object notification is raised on the dispatcher so every bound value,
 * including the indexer's "State", is read again. Rows of this type sit at Level 1, and
 * subscriptions to the controller are released on disposal.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// This wraps the necessary components of the SessionController and handles UI specific items.
    /// </summary>
    internal sealed class SessionViewModel : SetSessionSummaryViewModel, ISessionViewModel
    {
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

        public SessionViewModel(IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            ISessionController sessionController, ISignalBus signalBus) : base(signalBus, sessionController.SessionSummary, dispatcherSchedulerProvider)
        {
            // The base constructor only copied the identifier. Assigning the property here
            // attaches the refresh handler and sets Identifier.
            SessionSummary = sessionController.SessionSummary;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            SessionController = sessionController;

            // This calls this class's own private SubscribeToEvents, which hooks the controller.
            // The base class's private method of the same name already hooked Children during base
            // construction.
            SubscribeToEvents();
            Level = 1;
        }

        public bool IsPrimary
        {
            get { return false; }
        }

        public ISessionController SessionController { get; private set; }

        // Use this class to represent a session in the UI as SessionSummaryViewModelBase contains all the TestStore relevant Properties.
        public override object this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case nameof(SessionType):
                        return SessionSummary?.SessionType;
                    case "State":
                        return SessionController?.State.ToString();
                }
                return base[propertyName];
            }
        }

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();

            SessionController = null;

            base.OnDisposeManagedResources();
        }

        private void HandleSessionDetailChanged(object sender, SessionDetailChangedEventArgs e)
        {
            // Each detail change is stored in the summary, so the indexer and the properties grid
            // see it through the summary.
            SessionSummary.AddOrUpdateProperty(e.Name, e.Value, true);
        }

        private void HandleStateChanged(object sender, EventArgs eventArgs)
        {
            // An empty property name tells bindings that every property may have changed.
            dispatcherSchedulerProvider.Dispatcher.Schedule(() => OnPropertyChanged(string.Empty));
        }

        private void SubscribeToEvents()
        {
            SessionController.StateChanged += HandleStateChanged;
            SessionController.SessionDetailChanged += HandleSessionDetailChanged;
        }

        private void UnsubscribeFromEvents()
        {
            // SessionController is set to null during disposal, so it is only touched here while
            // it is still set.
            if (SessionController != null)
            {
                SessionController.StateChanged -= HandleStateChanged;
                SessionController.SessionDetailChanged -= HandleSessionDetailChanged;
            }
        }
    }
}
