/*
 * The off-screen buffer that owns the internal graphics used for drawing. It has an init and clear
 * lifecycle, with InitGraphics reporting success, plus client details and frame bracketing.
 */
using System;
using ZenteRix.Graphics.Api;

namespace ZenteRix.Graphics.Renderer.Interfaces
{
    internal interface IBackBuffer : IDisposable
    {
        ClientDetails ClientDetails { get; }
        IGraphicsInternal Graphics { get; }
        GraphicsOptions GraphicsOptions { get; }

        void BeginDraw();
        void ClearGraphics();
        void EndDraw();
        bool InitGraphics();
        void SetClientDetails(ClientDetails clientDetails);
    }
}
