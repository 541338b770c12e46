/*
 * Finishes a data-range update task when its task ID matches the current one, copying the
 * timebase-validity result into the context and emptying the current task ID. A completion for a
 * stale or cleared task changes nothing, not even TimebaseIsValid.
 */
using System;

using ZenteRix.Plugins.WaveformDisplay.Models.DataRanges;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    /// <summary>
    /// Signal used to indicate <see cref="DataRangesUpdateContext.MostRecentUpdateDataRangeSignal"/> processing has completed and we are ready to process a signal again
    /// </summary>
    internal sealed class UpdateDataRangeCompleted : UpdateLoopSignalBase<UpdateDataRangeCompleted, DataRangesUpdateContext>
    {
        public UpdateDataRangeCompleted(Guid taskId, bool timebaseIsValid)
        {
            this.TaskId = taskId;
            this.TimebaseIsValid = timebaseIsValid;
        }

        /// <summary>
        /// Unlike the other completion signals, both values here can also be set after
        /// construction.
        /// </summary>
        public Guid TaskId { get; set; }

        public bool TimebaseIsValid { get; set; }

        public override bool Execute(DataRangesUpdateContext context)
        {
            if (context.CurrentUpdateDataRangeTaskId != this.TaskId)
            {
                return true;
            }

            context.TimebaseIsValid = this.TimebaseIsValid;
            context.CurrentUpdateDataRangeTaskId = Guid.Empty;
            return true;
        }
    }
}
