using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Status;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.StatusBar
{
    /// <summary>
    /// The status bar of a tool window: shows the latest status message of the signals it subscribes to.
    /// </summary>
    public interface IStatusBarViewModel : IDisposable
    {
        string StatusMessage { get; }

        StatusMessageState State { get; }

        /// <summary>
        /// Shows each status message sent on the signal bus as a signal of this type.
        /// </summary>
        void SubscribeToSignal<TSignal>() where TSignal : SignalBase<IStatusMessageDetails>;
    }
}
