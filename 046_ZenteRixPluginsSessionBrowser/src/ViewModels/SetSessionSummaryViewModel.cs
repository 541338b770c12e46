/*
 * Tracks identifier changes for the row's session through the signal bus. The subscription is
 * delivered on the dispatcher scheduler, and signals whose key does not match the current
 * summary's key are ignored. The new identifier is passed to OnSessionIdentifierChanged, and the
 * subscription lives in a CompositeDisposable that is disposed along with the view model.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Signals;
using System;
using System.Reactive.Disposables;
using System.Windows.Threading;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal abstract class SetSessionSummaryViewModel : SessionSummaryViewModelBase
    {
        private readonly CompositeDisposable disposables = new();

        protected SetSessionSummaryViewModel(ISignalBus signalBus, ISessionSummary sessionSummary, IDispatcherSchedulerProvider dispatcherSchedulerProvider)
            : base(signalBus, sessionSummary, dispatcherSchedulerProvider)
        {
            disposables.Add(signalBus.Subscribe<SessionIdentifierChanged>(HandleSessionIdentifierChanged, dispatcherSchedulerProvider.Dispatcher));
        }

        private void HandleSessionIdentifierChanged(SessionIdentifierChanged sessionIdentifierChanged)
        {
            if (sessionIdentifierChanged.SessionKey != SessionSummary?.Key)
            {
                return;
            }

            // Posts the update asynchronously to the dispatcher of the thread running this
            // handler, instead of applying it inline.
            Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                OnSessionIdentifierChanged(sessionIdentifierChanged.Identifer);
            });
        }

        protected override void OnDisposeManagedResources()
        {
            disposables.Dispose();
            base.OnDisposeManagedResources();
        }
    }
}
