/*
 * Carries the inputs for a data-range update: a composite session container controller, a
 * composite session, a live flag and a long interval value.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRanges;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class UpdateDataRange : UpdateLoopSignalBase<UpdateDataRange, DataRangesUpdateContext>
    {
        public UpdateDataRange(
            ICompositeSessionContainerController compositeSessionContainerController,
            ICompositeSessionController session,
            bool isLive,
            long livePrivateTimebaseInterval)
        {
            this.CompositeSessionContainerController = compositeSessionContainerController;
            this.Session = session;
            this.IsLive = isLive;
            this.LivePrivateTimebaseInterval = livePrivateTimebaseInterval;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }

        public bool IsLive { get; }

        public long LivePrivateTimebaseInterval { get; }

        public ICompositeSessionController Session { get; }

        public override bool Execute(DataRangesUpdateContext context)
        {
            // Executing only records this signal as the most recent one and overwrites any earlier
            // signal still waiting, so of a burst of updates the last one wins;
            // ClearDataRangesQueue sets this slot back to null.
            context.MostRecentUpdateDataRangeSignal = this;
            return true;
        }
    }
}
