/*
 * Ends the current trace-selection task when the task ID it carries matches the one the context
 * holds.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class SelectTraceComplete : UpdateLoopSignalBase<SelectTraceComplete, WaveformSceneControllerUpdateContext>
    {
        public SelectTraceComplete(Guid taskId)
        {
            this.TaskId = taskId;
        }

        public Guid TaskId { get; }

        public override bool Execute(WaveformSceneControllerUpdateContext context)
        {
            // A stale or already cleared task ID returns without any change, so a late completion
            // cannot free the slot of a newer selection task.
            if (context.CurrentSelectTraceTaskId != this.TaskId)
            {
                return true;
            }

            context.CurrentSelectTraceTaskId = Guid.Empty;
            return true;
        }
    }
}
