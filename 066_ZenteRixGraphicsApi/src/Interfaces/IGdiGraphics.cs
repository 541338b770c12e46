/*
 * A GDI-backed surface that exposes its bitmap memory address and row stride, its device context
 * handle and its System.Drawing.Graphics, and can copy itself to another such surface or render
 * into a target device context within a clip rectangle.
 */
using System;
using System.Drawing;

using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Graphics.Api.Interfaces
{
    public interface IGdiGraphics
    {
        IntPtr BitmapStartAddress { get; }

        int BitmapStride { get; }

        ClientDetails ClientDetails { get; }

        System.Drawing.Graphics Graphics { get; }

        IntPtr Hdc { get; }

        void CopyGraphics(IGdiGraphics targetGraphics);

        void RenderGraphics(IntPtr targetHdc, GraphicsRectangle clipRectangle);
    }
}
