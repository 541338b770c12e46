/*
 * Holds one piece of text to draw: its start position, string, colour and whether a background
 * goes behind it. The constructor delegates to Update, so new and reused items are filled by the
 * same code and a pool can refresh them in place.
 */
using ZenteRix.Api.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.TextItems
{
    internal sealed class TextItem
    {
        public TextItem(int x, int y, string displayText, AtlasColor textColour, bool drawBackground)
        {
            Update(x, y, displayText, textColour, drawBackground);
        }

        public bool DrawBackground { get; private set; }
        public int LocationXStart { get; private set; }
        public int LocationYStart { get; private set; }
        public AtlasColor TextColour { get; private set; }
        public string TextToDisplay { get; private set; }

        public void Update(int x, int y, string displayText, AtlasColor textColour, bool drawBackground)
        {
            LocationXStart = x;
            LocationYStart = y;
            TextToDisplay = displayText;
            TextColour = textColour;
            DrawBackground = drawBackground;
        }
    }
}
