/*
 * Reads the graphics context's border, interaction pool, display-valid flag and x-axis nano range
 * once, at construction, together with the given client details. Later reads of these properties
 * don't go back to the context.
 */
using ZenteRix.Graphics.Api;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class FrameProperties : IFrameProperties
    {
        public FrameProperties(IGraphicsContext context, ClientDetails clientDetails)
        {
            this.Border = context.Border;
            this.ClientDetails = clientDetails;
            this.InteractionItemPool = context.InteractionItemPool;
            this.IsDisplayAreaValid = context.IsDisplayAreaValid;
            this.XAxisStartNanoValue = context.XAxisStartNanoValue;
            this.XAxisEndNanoValue = context.XAxisEndNanoValue;
        }

        public IBorderExtents Border { get; }
        public ClientDetails ClientDetails { get; }
        public Models.DisplayDrawing.InteractionItems.InteractionItemPool InteractionItemPool { get; }
        public bool IsDisplayAreaValid { get; }
        public long XAxisEndNanoValue { get; }
        public long XAxisStartNanoValue { get; }
    }
}
