/*
 * Update-loop signal that registers a parameter set controller in the data-requests context, keyed
 * by its InstanceIdentifier.
 */
using System;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class AddParameterSetController : UpdateLoopSignalBase<AddParameterSetController, DataRequestsUpdateContext>
    {
        public AddParameterSetController(IParameterSetController parameterSetController)
        {
            this.ParameterSetController = parameterSetController;
        }

        public IParameterSetController ParameterSetController { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            Guid instanceIdentifier = this.ParameterSetController.InstanceIdentifier;
            context.ParameterSetControllers.Add(instanceIdentifier, this.ParameterSetController);
            // Returning true marks the signal as handled by itself, so the queue service does not
            // also pass it to its processing callback.
            return true;
        }
    }
}
