using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;

namespace ZenteRix.Api.Extensions
{
    /// <summary>
    /// Status bar messages sent through the signal bus.
    /// </summary>
    public static class SignalBusExtensions
    {
        public static void SendStatusMessage(this ISignalBus signalBus, string message, StatusMessageState state = StatusMessageState.Ok)
        {
            signalBus.Send(new StatusMessage(new StatusMessageDetails(message, state)));
        }

        public static void SendErrorMessage(this ISignalBus signalBus, string message)
        {
            signalBus.SendStatusMessage(message, StatusMessageState.Error);
        }

        /// <summary>
        /// Returns the status bar to its ready state.
        /// </summary>
        public static void SendStatusMessageReady(this ISignalBus signalBus)
        {
            signalBus.SendStatusMessage(string.Empty, StatusMessageState.Ready);
        }
    }
}
