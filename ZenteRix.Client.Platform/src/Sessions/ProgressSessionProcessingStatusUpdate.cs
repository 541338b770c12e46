using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Status;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// Shows the progress (percent) of reading session summaries on the status bar; the status is ready again at 100.
    /// </summary>
    public sealed class ProgressSessionProcessingStatusUpdate : IProgressSessionProcessingStatusUpdate
    {
        private readonly ISignalBus signalBus;

        public ProgressSessionProcessingStatusUpdate(ISignalBus signalBus)
        {
            this.signalBus = signalBus;
        }

        public void Report(double value)
        {
            if (value >= 100)
            {
                signalBus.SendStatusMessageReady();
                return;
            }

            signalBus.SendStatusMessage($"Processing sessions... {value:0}%", StatusMessageState.Busy);
        }
    }
}
