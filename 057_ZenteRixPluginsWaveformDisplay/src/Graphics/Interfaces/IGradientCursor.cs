/*
 * Gradient cursor graphics item that raises GradientChanged. Callers initialise it, move it to a
 * point, refresh it, or swing and resize it by taking a given handle type to a point.
 */
using System;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IGradientCursor : IGraphicsItem
    {
        event EventHandler<GradientCursorChangedEventArgs> GradientChanged;

        void Initialise();

        void Move(GraphicsPoint graphicsPoint);

        void Refresh();

        void SwingAndResize(InteractionItemType.GradientCursorType handle, GraphicsPoint point);
    }
}
