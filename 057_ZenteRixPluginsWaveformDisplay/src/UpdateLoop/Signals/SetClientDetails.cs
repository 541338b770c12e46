/*
 * Replaces the client details on the scene context; RedrawComplete later combines them with the
 * graphics context to build the last rendered frame properties.
 */
using ZenteRix.Graphics.Api;
using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class SetClientDetails : UpdateLoopSignalBase<SetClientDetails, WaveformSceneUpdateContext>
    {
        public SetClientDetails(ClientDetails clientDetails)
        {
            this.ClientDetails = clientDetails;
        }

        public ClientDetails ClientDetails { get; }

        public override bool Execute(WaveformSceneUpdateContext context)
        {
            context.ClientDetails = this.ClientDetails;
            return true;
        }
    }
}
