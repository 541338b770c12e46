/*
 * Installs new validated request data and the process-now flag on the data-requests context, and
 * empties the set of parameter-set IDs still pending a data request.
 */
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class MakeDataRequestsForParameterSetControllers : UpdateLoopSignalBase<MakeDataRequestsForParameterSetControllers, DataRequestsUpdateContext>
    {
        /// <summary>
        /// processNow defaults to false and always overwrites the context flag, so a later signal
        /// created without it resets a true value left by an earlier one.
        /// </summary>
        public MakeDataRequestsForParameterSetControllers(ValidatedRequestData validatedRequestData, bool processNow = false)
        {
            this.RequestData = validatedRequestData;
            this.ProcessNow = processNow;
        }

        public bool ProcessNow { get; }

        public ValidatedRequestData RequestData { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            context.ProcessNow = this.ProcessNow;
            context.ValidatedRequestData = this.RequestData;
            context.PendingParameterSetIdsToMakeDataRequestsFor.Clear();
            return true;
        }
    }
}
