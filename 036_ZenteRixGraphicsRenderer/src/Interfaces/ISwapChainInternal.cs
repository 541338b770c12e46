using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Graphics.Renderer.Interfaces
{
    /// <summary>
    /// Computer monitors receive signals from the computer at a certain frame rate.  The frame rate
    /// is directly related to pixel clock.  Since rendering images takes time, back buffers are used to
    /// quickly draw images to the portion of the screen that will then be copied onto the screen the next
    /// time the refresh is performed.
    ///</summary>
    internal interface ISwapChainInternal : IGraphicsSwapChain
    {
        /// <summary>
        /// Frames are drawn into BackBuffer and then shown through FrontBuffer.
        /// </summary>
        IBackBuffer BackBuffer { get; }
        IFrontBuffer FrontBuffer { get; }
        IGraphicsInternal Graphics { get; }

        void BeginDraw();
        void ClearGraphics();
        void EndDraw();
        bool InitGraphics();
        /// <summary>
        /// Shows the last finished frame on screen.
        /// </summary>
        void RefreshFrontBuffer();
        /// <summary>
        /// Passes new client details to the buffers. The result reports whether they were accepted.
        /// </summary>
        bool SetClientDetails(ClientDetails clientDetails);
    }
}
