/*
 * Ends the current left-to-right data-request task when the task ID it carries matches the one the
 * context holds.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class LeftToRightMakeDataRequestsCompleted : UpdateLoopSignalBase<LeftToRightMakeDataRequestsCompleted, DataRequestsUpdateContext>
    {
        public LeftToRightMakeDataRequestsCompleted(Guid taskId)
        {
            this.TaskId = taskId;
        }

        public Guid TaskId { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            // A completion for a task that is no longer current, for example one that was replaced
            // or cleared, returns without touching the context, so it cannot end a newer task.
            if (context.CurrentLeftToRightMakeDataRequestsTaskId != this.TaskId)
            {
                return true;
            }

            context.CurrentLeftToRightMakeDataRequestsTaskId = Guid.Empty;
            return true;
        }
    }
}
