/*
 * Cursor lines graphics item with a readable position, a settable cursor mode, and
 * SetCursorPosition to move them to x, y.
 */
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ICursorLines : IGraphicsItem
    {
        GraphicsPoint Position { get; }
        CursorMode Mode { get; set; }

        void SetCursorPosition(int x, int y);
    }
}
