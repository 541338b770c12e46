/*
 * Clears the whole drawing surface to one color as the scatterplot's backdrop. The color starts as
 * black on initialization and switches to white while the scene is in print mode. Changing Color
 * triggers a graphics refresh, and every update requests a graphics render, so the clear runs on
 * each redraw unless the item is disabled.
 */
using System.Diagnostics.CodeAnalysis;

using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Background
{
    [SuppressMessage("ReSharper", "UseDeconstruction", Justification = "* Whatevs *")]
    [SuppressMessage("Wide break in code apperance", "AV1107:The length of the statement continuated line exceeds the maximum.", Justification = "OMG, that's huge! Somebody stops us!!!")]
    public class Background : ScatterplotGraphicsItemBase, IBackground
    {
        private AtlasColor color;

        public Background(ILogger logger, IScatterplotScene scene) : base(logger, scene)
        {
        }

        public AtlasColor Color
        {
            get => color;
            set
            {
                // Assigning an equal color returns early, so repeated sets cause no extra refresh.
                if (color == value)
                {
                    return;
                }
                color = value;
                RefreshGraphics();
            }
        }

        /// <summary>
        /// Print mode overrides the chosen color without changing it, so leaving print mode
        /// restores the previous background.
        /// </summary>
        public AtlasColor DrawingColor => Scene.IsInPrintMode ? AtlasColors.White : color;

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            // A disabled background leaves the surface uncleared.
            if (!Enabled)
            {
                return;
            }
            graphics.Clear(DrawingColor);
        }

        protected override void OnInitialize()
        {
            Color = AtlasColors.Black;
        }

        /// <summary>
        /// Every update requests a full graphics render, regardless of what changed.
        /// </summary>
        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions) => RenderType.RenderGraphics;
    }
}
