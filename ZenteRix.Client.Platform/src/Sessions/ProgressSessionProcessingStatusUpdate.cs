using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Status;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// Shows the progress (percent) of reading session summaries on the status bar; the status is ready again at 100.
    /// The stages reported are passed on to <see cref="StatusUpdate"/>.
    /// </summary>
    public sealed class ProgressSessionProcessingStatusUpdate : IProgressSessionProcessingStatusUpdate
    {
        private readonly ISignalBus signalBus;

        public ProgressSessionProcessingStatusUpdate(ISignalBus signalBus)
        {
            this.signalBus = signalBus;
        }

        public event EventHandler<ProgressSessionProcessingStatusUpdateEventArgs> StatusUpdate;

        public void Report(SessionProcessingStatus status, int numberOfFilesProcessed, int numberOfFilesToProcess)
        {
            StatusUpdate?.Invoke(this, new ProgressSessionProcessingStatusUpdateEventArgs(status, numberOfFilesProcessed, numberOfFilesToProcess));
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
