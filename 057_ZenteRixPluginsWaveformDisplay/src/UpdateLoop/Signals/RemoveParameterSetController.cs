/*
 * Unregisters a parameter set controller, by instance ID, from the controller map, the
 * pending-request IDs and the per-ID request details of the data-requests context.
 */
using System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class RemoveParameterSetController : UpdateLoopSignalBase<RemoveParameterSetController, DataRequestsUpdateContext>
    {
        public RemoveParameterSetController(IParameterSetController parameterSetController)
        {
            // Only the identifier is captured, and it is captured at construction; the signal
            // keeps no reference to the controller.
            this.ParameterSetInstanceId = parameterSetController.InstanceIdentifier;
        }

        public Guid ParameterSetInstanceId { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            // Removing from all three collections keeps a later refresh completion or request pass
            // from finding the removed controller.
            context.ParameterSetControllers.Remove(this.ParameterSetInstanceId);
            context.PendingParameterSetIdsToMakeDataRequestsFor.Remove(this.ParameterSetInstanceId);
            context.ParameterSetIdsToDataRequest.Remove(this.ParameterSetInstanceId);
            return true;
        }
    }
}
