/*
 * Records the latest request to make data requests for a composite session container controller.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    /// <summary>
    /// Signal used to Make Data Requests
    /// </summary>
    internal sealed class MakeDataRequests : UpdateLoopSignalBase<MakeDataRequests, DataRequestsUpdateContext>
    {
        public MakeDataRequests(ICompositeSessionContainerController compositeSessionContainerController)
        {
            this.CompositeSessionContainerController = compositeSessionContainerController;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            // Overwrites any earlier pending signal, so of several requests queued before they are
            // handled only the last controller is kept; returning true keeps the signal away from
            // the queue's callback.
            context.MostRecentMakeDataRequestsSignal = this;
            return true;
        }
    }
}
