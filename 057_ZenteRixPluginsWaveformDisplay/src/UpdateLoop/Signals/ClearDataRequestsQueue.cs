/*
 * Drops the validated request data and every queued request from the data-requests context, then
 * flags that the next data request must be a full one.
 */
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class ClearDataRequestsQueue : UpdateLoopSignalBase<ClearDataRequestsQueue, DataRequestsUpdateContext>
    {
        public override bool Execute(DataRequestsUpdateContext context)
        {
            context.ValidatedRequestData = null;
            context.ClearAllQueuedRequests();
            
            // A full DAP request is needed now
            context.FullRequestRequired = true;
            return true;
        }
    }
}
