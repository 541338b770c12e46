using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.StatusBar;

namespace ZenteRix.Platform.Presentation.Wpf.ViewModels.StatusBar
{
    /// <summary>
    /// A tool window's status bar: the text and state of the latest status message of the subscribed signals;
    /// disposing ends the subscriptions.
    /// </summary>
    internal sealed class StatusBarViewModel : DisposableBindableBase, IStatusBarViewModel
    {
        private readonly ISignalBus signalBus;
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();
        private string statusMessage;
        private StatusMessageState state;

        public StatusBarViewModel(ISignalBus signalBus)
        {
            this.signalBus = signalBus;
        }

        public string StatusMessage
        {
            get => statusMessage;
            private set => SetProperty(ref statusMessage, value);
        }

        public StatusMessageState State
        {
            get => state;
            private set => SetProperty(ref state, value);
        }

        /// <summary>
        /// Each call adds its own subscription, even for a signal type already subscribed.
        /// Whichever subscribed signal arrives last sets the bar, and the state is set before the
        /// text.
        /// </summary>
        public void SubscribeToSignal<TSignal>() where TSignal : SignalBase<IStatusMessageDetails>
        {
            subscriptions.Add(signalBus.Subscribe<TSignal>(signal =>
            {
                State = signal.Data.State;
                StatusMessage = signal.Data.Text;
            }));
        }

        /// <summary>
        /// The subscriptions are ended before the base clean-up runs. The list is then cleared so
        /// it holds no disposed entries.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            subscriptions.ForEach(s => s.Dispose());
            subscriptions.Clear();
            base.OnDisposeManagedResources();
        }
    }
}
