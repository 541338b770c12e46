/*
 * Forgets the pending SelectTrace signal and empties the current trace-selection task ID, so a
 * SelectTraceComplete carrying the old task ID no longer matches and changes nothing.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class ClearWaveformSceneControllerQueue : UpdateLoopSignalBase<ClearWaveformSceneControllerQueue, WaveformSceneControllerUpdateContext>
    {
        public override bool Execute(WaveformSceneControllerUpdateContext context)
        {
            context.MostRecentSelectTraceSignal = null;
            context.CurrentSelectTraceTaskId = Guid.Empty;
            return true;
        }
    }
}
