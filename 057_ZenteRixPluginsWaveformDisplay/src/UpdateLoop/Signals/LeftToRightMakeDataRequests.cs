/*
 * Stores itself as the most recent left-to-right data-request signal in the context, replacing any
 * earlier one still waiting.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class LeftToRightMakeDataRequests : UpdateLoopSignalBase<LeftToRightMakeDataRequests, DataRequestsUpdateContext>
    {
        public LeftToRightMakeDataRequests(ICompositeSessionContainerController compositeSessionContainerController)
        {
            this.CompositeSessionContainerController = compositeSessionContainerController;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            // Only the reference is kept, so when several of these signals arrive in one update,
            // the last one's composite session container controller is the one that stays.
            context.MostRecentLeftToRightMakeDataRequestsSignal = this;
            return true;
        }
    }
}
