/*
 * Marks one parameter set's outstanding data request as finished and records when it finished.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class ParameterSetControllerRefreshCompleted : UpdateLoopSignalBase<ParameterSetControllerRefreshCompleted, DataRequestsUpdateContext>
    {
        public ParameterSetControllerRefreshCompleted(Guid parameterSetInstanceId, Guid taskId)
        {
            this.ParameterSetInstanceId = parameterSetInstanceId;
            this.TaskId = taskId;
        }

        public Guid ParameterSetInstanceId { get; }

        public Guid TaskId { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            // The entry is looked up by instance ID alone, and the task ID plays no part here; an
            // ID with no entry, for example one already removed by RemoveParameterSetController,
            // is ignored.
            if (context.ParameterSetIdsToDataRequest.TryGetValue(this.ParameterSetInstanceId, out DataRequestsUpdateContext.RequestDetails details))
            {
                details.IsRequestProcessing = false;
                // The completion time comes from the context's TimeProvider rather than the system
                // clock directly.
                details.RequestCompletedAtUtc = context.TimeProvider.UtcNow;
            }

            return true;
        }
    }
}
