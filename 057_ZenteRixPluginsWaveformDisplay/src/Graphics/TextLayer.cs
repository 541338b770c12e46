/*
 * Paints the text items from the context's text pool on each graphics render, then, when enabled,
 * the circuit stripe text from a second pool in a smaller font. Each pool's active items are
 * copied into parallel arrays and drawn in a single batch call. OnUpdate returns a graphics layer
 * render every time, so the text is repainted on every update.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Api.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class TextLayer : WaveformGraphicsItemBase, ITextLayer
    {
        /// <summary>
        /// Created on the first circuit stripe draw at size 6.0 from the family of the font current
        /// at that moment, then kept. A later change to the context font's family does not reach
        /// it.
        /// </summary>
        private IGraphicsFont circuitStripeFont;

        public TextLayer( ILogger logger, IWaveformScene scene, IGraphicsContext context ) : base(logger, scene, context) 
        {
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }
            
            // Only the first itemCount entries returned by GetItems are read, so the arrays are
            // sized to the active count rather than to the pool.
            int itemCount = Context.TextItemPool.GetActiveItemCount();
            if (itemCount > 0)
            {
                var texts = new string[itemCount];
                var locations = new GraphicsPoint[itemCount];
                var colors = new AtlasColor[itemCount];
                var drawBackgrounds = new bool[itemCount];

                var items = Context.TextItemPool.GetItems();
                for (var itemCounter = 0; itemCounter < itemCount; itemCounter++)
                {
                    var item = items[itemCounter];
                    texts[itemCounter] = item.TextToDisplay;
                    locations[itemCounter] = new GraphicsPoint(item.LocationXStart, item.LocationYStart);
                    // Items left at the default colour fall back to the context foreground colour.
                    colors[itemCounter] = item.TextColour != AtlasColor.Default ? item.TextColour : Context.ForegroundColor;
                    drawBackgrounds[itemCounter] = item.DrawBackground;
                }

                // The background colour is passed for items whose DrawBackground flag is set.
                graphics.Draw(texts, locations, Context.Font, colors, drawBackgrounds, Context.BackgroundColor);
            }

            // Turning the stripe off skips only the circuit stripe text; the ordinary text above
            // has already been drawn.
            if (!Context.ShowCircuitStripe)
            {
                return;
            }

            int circuitStripeCount = Context.CircuitStripeTextItemPool.GetActiveItemCount();
            if (circuitStripeCount > 0)
            {
                var circuitStripeTexts = new string[circuitStripeCount];
                var circuitStripeLocations = new GraphicsPoint[circuitStripeCount];
                var circuitStripeColors = new AtlasColor[circuitStripeCount];

                var items = Context.CircuitStripeTextItemPool.GetItems();
                for (var itemCounter = 0; itemCounter < circuitStripeCount; itemCounter++)
                {
                    var item = items[itemCounter];
                    circuitStripeTexts[itemCounter] = item.TextToDisplay;
                    circuitStripeLocations[itemCounter] = new GraphicsPoint(item.LocationXStart, item.LocationYStart);
                    // Stripe colours are used as given, with no fallback to the foreground colour.
                    circuitStripeColors[itemCounter] = item.TextColour;
                }

                if (this.circuitStripeFont == null)
                {
                    this.circuitStripeFont = Scene.GraphicsFactory.CreateFont(Context.Font.Family.Source, 6.0);
                }

                graphics.Draw(circuitStripeTexts, circuitStripeLocations, this.circuitStripeFont, circuitStripeColors);
            }
        }

        protected override RenderType OnUpdate( IGraphicsMeasurement measurement )
        {
            // A render is requested on every update, even when neither pool has items.
            return RenderType.GraphicsLayerRender;
        }
    }
}
