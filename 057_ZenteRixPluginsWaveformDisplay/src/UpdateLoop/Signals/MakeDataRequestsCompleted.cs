/*
 * Ends the current make-data-requests task when the task ID it carries matches the one held on the
 * context.
 */
using System;

using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class MakeDataRequestsCompleted : UpdateLoopSignalBase<MakeDataRequestsCompleted, DataRequestsUpdateContext>
    {
        public MakeDataRequestsCompleted(Guid taskId)
        {
            this.TaskId = taskId;
        }

        public Guid TaskId { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            // A mismatched ID, from a replaced or already cleared task, is ignored so that it
            // cannot free the slot of the task now running.
            if (context.CurrentMakeDataRequestsTaskId != this.TaskId)
            {
                return true;
            }

            context.CurrentMakeDataRequestsTaskId = Guid.Empty;
            return true;
        }
    }
}
