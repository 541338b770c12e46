/*
 * Graphics item for the reference cursor. One call sets both its horizontal pixel position and its
 * label text.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IReferenceCursor : IGraphicsItem
    {
        void SetCursorPositionAndText(int x, string text);
    }
}
