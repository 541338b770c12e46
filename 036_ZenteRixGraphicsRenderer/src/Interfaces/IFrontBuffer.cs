/*
 * The on-screen buffer contract. It adds client details, which are applied through a method that
 * returns a bool, and a way to clear its graphics.
 */
using System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Graphics.Renderer.Interfaces
{
    internal interface IFrontBuffer : IGraphicsFrontBuffer, IDisposable
    {
        ClientDetails ClientDetails { get; }

        void ClearGraphics();
        bool SetClientDetails(ClientDetails clientDetails);
    }
}
