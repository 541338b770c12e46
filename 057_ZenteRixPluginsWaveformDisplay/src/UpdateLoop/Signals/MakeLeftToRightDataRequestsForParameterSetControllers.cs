/*
 * Installs validated left-to-right request data on the context and empties the pending
 * parameter-set IDs.
 */
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class MakeLeftToRightDataRequestsForParameterSetControllers : UpdateLoopSignalBase<MakeLeftToRightDataRequestsForParameterSetControllers, DataRequestsUpdateContext>
    {
        public MakeLeftToRightDataRequestsForParameterSetControllers(ValidatedRequestData validatedRequestData)
        {
            this.RequestData = validatedRequestData;
        }

        public ValidatedRequestData RequestData { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            // ProcessNow and ValidatedRequestData are left untouched here.
            context.ValidatedLeftToRightRequestData = this.RequestData;
            // The pending-ID collection is the same one that
            // MakeDataRequestsForParameterSetControllers clears, so this also drops IDs queued by
            // that path.
            context.PendingParameterSetIdsToMakeDataRequestsFor.Clear();
            return true;
        }
    }
}
