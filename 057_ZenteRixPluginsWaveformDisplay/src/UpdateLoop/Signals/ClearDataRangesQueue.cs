/*
 * Resets data-range processing: drops the pending UpdateDataRange signal and empties the current
 * task ID, so an UpdateDataRangeCompleted for the old task no longer matches.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRanges;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class ClearDataRangesQueue : UpdateLoopSignalBase<ClearDataRangesQueue, DataRangesUpdateContext>
    {
        public override bool Execute(DataRangesUpdateContext context)
        {
            context.MostRecentUpdateDataRangeSignal = null;
            context.CurrentUpdateDataRangeTaskId = Guid.Empty;
            return true;
        }
    }
}
