using System;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.PCUDash.Interfaces
{
    /// <summary>
    /// Display interaction that also raises a context menu request, carrying a bool flag with each
    /// request.
    /// </summary>
    public interface IPcuDashGraphicsInteraction : IGraphicsInteraction
    {
        /// <summary>
        /// Event Handler that can notify the context menu requst events
        /// </summary>
        event EventHandler<bool> ContextMenuRequested;
    }
}
