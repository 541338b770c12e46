using System;
using ZenteRix.Graphics.Api;

namespace ZenteRix.Graphics.Renderer.Interfaces
{
    /// <summary>
    /// The on-screen target for finished frames.
    /// </summary>
    internal interface IFrontBuffer : IDisposable
    {
        ClientDetails ClientDetails { get; }

        void ClearGraphics();
        /// <summary>
        /// The result reports whether the new client details were accepted.
        /// </summary>
        bool SetClientDetails(ClientDetails clientDetails);
    }
}
