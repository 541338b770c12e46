/*
 * Combines drawing, text measurement and disposal, and adds BeginDraw and EndDraw to bracket a
 * frame.
 */
using System;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Graphics.Renderer.Interfaces
{
    internal interface IGraphicsInternal : IGraphics, IGraphicsMeasurement, IDisposable
    {
        void BeginDraw();
        void EndDraw();
    }
}
