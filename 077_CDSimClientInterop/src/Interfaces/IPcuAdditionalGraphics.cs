/*
 * Draws error text and shift lights around the simulator frame, and tracks where that frame sits
 * in the client window.
 */
using CDSimClient.Interop.Pcu;

using System;
using System.Drawing;

namespace CDSimClient.Interop.Interfaces;

public interface IPcuAdditionalGraphics : IDisposable
{
    /// <summary>
    /// PcuSimulator copies each frame into this rectangle.
    /// </summary>
    Rectangle Frame { get; }
    Rectangle Window { get; }

    void DrawErrorMessage(Graphics graphics, string errorMessage);

    void DrawShiftLights(Graphics graphics, uint shiftLightsBitValue);

    /// <summary>
    /// PcuSimulator calls this first in every Render; true means the client window changed, so the
    /// whole area is cleared before drawing.
    /// </summary>
    bool UpdateExtents(Size newClientWindowSize,
                       HorizontalAlignment newHorizontalAlignment,
                       VerticalAlignment newVerticalAlignment,
                       bool drawShiftLights);
}
