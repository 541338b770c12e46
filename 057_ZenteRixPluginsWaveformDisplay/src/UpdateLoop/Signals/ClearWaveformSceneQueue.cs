/*
 * Resets redraw state in the scene context by dropping both the pending and the in-flight
 * RequestRedraw and emptying the task ID, so a RedrawComplete for the old task is ignored and
 * re-queues nothing.
 */
using System;

using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class ClearWaveformSceneQueue : UpdateLoopSignalBase<ClearWaveformSceneQueue, WaveformSceneUpdateContext>
    {
        public override bool Execute(WaveformSceneUpdateContext context)
        {
            // Clear the queue of data and mark as not running
            context.MostRecentRequestRedrawSignal = null;
            context.CurrentRequestRedrawSignal = null;
            context.CurrentRequestRedrawTaskId = Guid.Empty;
            return true;
        }
    }
}
