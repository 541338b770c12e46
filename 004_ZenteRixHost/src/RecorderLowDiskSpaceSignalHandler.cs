/*
 * Subscribes to recorder low-disk-space signals and, for each one, asks the user a yes/no question
 * through the UI dispatcher. A Yes answer runs the action carried in the signal's data. The
 * handler blocks its calling thread until the dialog closes.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Signals;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Properties;

namespace ZenteRix.Host
{
    internal sealed class RecorderLowDiskSpaceSignalHandler : IRecorderLowDiskSpaceSignalHandler
    {
        public RecorderLowDiskSpaceSignalHandler(
            ISignalBus signalBus,
            IDialogProvider dialogProvider,
            IWpfDispatcherAdapter dispatcher)
        {
            this.dialogProvider = dialogProvider;

            signalBus.Subscribe<RecorderLowDiskSpace>(
                x => HandleRecorderLowDiskSpace(x));

            this.dispatcher = dispatcher;
        }

        private void HandleRecorderLowDiskSpace(
            RecorderLowDiskSpace signal)
        {
            var data = signal.Data;
            // The resource format receives the threshold in megabytes as argument 0 and the
            // recorder name as argument 1.
            var message = string.Format(Resources.DiskSpaceLowMessage, data.ThresholdInMb, data.RecorderName);

            var task = dispatcher.DispatchAsync(() =>
                dialogProvider.ShowYesNoMessageBox(message));

            // Waits for the dialog result, so nothing else happens on this thread until the user
            // answers. An exception from the dialog surfaces here wrapped in an
            // AggregateException.
            task.Wait();

            if (task.Result == DialogResult.Yes)
            {
                data.LowDiskSpaceAction();
            }
        }

        private readonly IDialogProvider dialogProvider;

        private readonly IWpfDispatcherAdapter dispatcher;
    }
}
