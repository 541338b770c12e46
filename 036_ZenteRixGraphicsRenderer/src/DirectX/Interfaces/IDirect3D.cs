/*
 * Wraps a Direct3D 11 device, exposing its Device, DeviceContext, render target texture and a
 * blend state. It also provides frame bracketing with BeginDraw, Clear and EndDraw.
 */
using System;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using SharpDX.Direct3D11;

namespace ZenteRix.Graphics.Renderer.DirectX.Interfaces
{
    internal interface IDirect3D : IDisposable
    {
        ClientDetails ClientDetails { get; }
        DeviceContext Context { get; }
        Device Device { get; }
        BlendState DisabledBlendState { get; }
        GraphicsOptions GraphicsOptions { get; }
        Texture2D RenderTarget { get; }

        void BeginDraw();
        void Clear(AtlasColor colour);
        void EndDraw();
    }
}
