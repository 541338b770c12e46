/*
 * Stores itself as the most recent trace-selection request in the controller context, so of
 * several requests queued before they are handled only the last location is kept.
 */
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class SelectTrace : UpdateLoopSignalBase<SelectTrace, WaveformSceneControllerUpdateContext>
    {
        public SelectTrace(GraphicsPoint location)
        {
            this.Location = location;
        }

        public GraphicsPoint Location { get; }

        public override bool Execute(WaveformSceneControllerUpdateContext context)
        {
            context.MostRecentSelectTraceSignal = this;
            return true;
        }
    }
}
