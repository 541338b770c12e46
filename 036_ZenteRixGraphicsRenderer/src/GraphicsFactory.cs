/*
 * Implements IGraphicsFactory by constructing this assembly's internal presenter, font, image,
 * pixel map, renderer and swap-chain classes, so callers work only with the interfaces. Most
 * methods forward their arguments unchanged to a constructor; CreateSwapChain picks a class from
 * GraphicsOptions.SwapChain, and the two renderer methods also pass this factory into the renderer
 * they build.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Bitmap;
using ZenteRix.Graphics.Renderer.Bitmap.WindowsForms;
using ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct2D;
using ZenteRix.Graphics.Renderer.DirectX.Experimental.Direct3D;
using ZenteRix.Graphics.Renderer.DirectX.Experimental.Win32Hwnd;
using ZenteRix.Graphics.Renderer.DirectX.WindowsForms;
using ZenteRix.Graphics.Renderer.DrawingContext;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace ZenteRix.Graphics.Renderer
{
    [ExcludeFromCodeCoverage]
    public sealed class GraphicsFactory : IGraphicsFactory
    {
        /// <summary>
        /// Returns a presenter that presents on each distinct WPF rendering frame; the caller owns
        /// it and disposes it to detach from CompositionTarget.Rendering.
        /// </summary>
        public IGraphicsPresenter CreateCompositionTargetPresenter(ILogger logger)
        {
            return new CompositionTargetPresenter(logger);
        }

        /// <summary>
        /// Builds the font named and sized by the client details and computes its pixel height from
        /// them at once.
        /// </summary>
        public IGraphicsFont CreateFont(ClientDetails clientDetails)
        {
            return new GraphicsFont(clientDetails);
        }

        /// <summary>
        /// Normal style, weight and stretch with no text decoration; size is in points, and
        /// PixelHeight stays 0 until UpdateHeight is called.
        /// </summary>
        public IGraphicsFont CreateFont(string familyName, double size)
        {
            return new GraphicsFont(familyName, size);
        }

        public IGraphicsFont CreateFont(FontFamily family, FontStyle style, FontWeight weight, FontStretch stretch, double size, GraphicsFontTextDecoration textDecoration)
        {
            return new GraphicsFont(family, style, weight, stretch, size, textDecoration);
        }

        /// <summary>
        /// The image is empty until IGraphicsImage.Load succeeds.
        /// </summary>
        public IGraphicsImage CreateImage()
        {
            return new GraphicsImage();
        }

        /// <summary>
        /// Ordered and unordered pixel maps each come in a ClientDetails-sized form and an explicit
        /// width-and-height form.
        /// </summary>
        public IPixelMap CreateOrderedPixelMap(ClientDetails clientDetails)
        {
            return new OrderedPixelMap(clientDetails);
        }

        public IPixelMap CreateOrderedPixelMap(int width, int height)
        {
            return new OrderedPixelMap(width, height);
        }

        /// <summary>
        /// Both renderer methods hand this factory to the renderer together with the caller's
        /// update, draw and interactive-draw delegates; they differ only in the renderer class
        /// created.
        /// </summary>
        public IGraphicsRenderer CreateOwnTaskRenderer(ILogger logger, IDispatcherSchedulerProvider schedulerProvider, IGraphicsPresenter graphicsPresenter, GraphicsOptions graphicsOptions, Func<IGraphics, RenderType> updateGraphics, Action<IGraphics> drawGraphics, Action<IGraphics> drawInteractiveGraphics)
        {
            return new OwnTaskGraphicsRenderer(logger, schedulerProvider, this, graphicsPresenter, graphicsOptions, updateGraphics, drawGraphics, drawInteractiveGraphics);
        }

        public IGraphicsSwapChain CreateSwapChain(ILogger logger, GraphicsOptions graphicsOptions, IGraphicsRenderer renderer)
        {
            // Each SwapChainSubSystem value maps to one class, except WpfDrawingContext and Wpf,
            // which share WpfDrawingContextSwapChain; any value not listed, such as a newly added
            // enum member, reaches the NotSupportedException below.
            switch (graphicsOptions.SwapChain)
            {
                case SwapChainSubSystem.ImageSourceBitmap:
                    return new BitmapSwapChain(logger, graphicsOptions, renderer);
                case SwapChainSubSystem.ImageSourceDirect2D:
                    return new D3DImageDirect2DSwapChain(logger, graphicsOptions, renderer);
                case SwapChainSubSystem.WindowsFormsBitmap:
                    return new WindowsFormsBitmapSwapChain(logger, graphicsOptions, renderer);
                case SwapChainSubSystem.ImageSourceDirect3D:
                    return new D3DImageDirect3DSwapChain(logger, graphicsOptions, renderer);
                case SwapChainSubSystem.Win32HwndDirect3D:
                    return new Win32HwndDirect3DSwapChain(logger, graphicsOptions, renderer);
                case SwapChainSubSystem.WindowsFormsDirect3D:
                    return new WindowsFormsDirect3DSwapChain(logger, graphicsOptions, renderer);
                case SwapChainSubSystem.WpfDrawingContext:
                case SwapChainSubSystem.Wpf:
                    return new WpfDrawingContextSwapChain(logger, graphicsOptions, renderer);
            }

            throw new NotSupportedException();
        }

        public IGraphicsRenderer CreateTaskPoolRenderer(ILogger logger, IDispatcherSchedulerProvider schedulerProvider, IGraphicsPresenter graphicsPresenter, GraphicsOptions graphicsOptions, Func<IGraphics, RenderType> updateGraphics, Action<IGraphics> drawGraphics, Action<IGraphics> drawInteractiveGraphics)
        {
            return new TaskPoolGraphicsRenderer(logger, schedulerProvider, this, graphicsPresenter, graphicsOptions, updateGraphics, drawGraphics, drawInteractiveGraphics);
        }

        public IPixelMap CreateUnorderedPixelMap(ClientDetails clientDetails)
        {
            return new UnorderedPixelMap(clientDetails);
        }

        public IPixelMap CreateUnorderedPixelMap(int width, int height)
        {
            return new UnorderedPixelMap(width, height);
        }

        /// <summary>
        /// The update-loop presenter takes a component resolver rather than a logger.
        /// </summary>
        public IGraphicsPresenter CreateUpdateLoopPresenter(IComponentResolver componentResolver)
        {
            return new UpdateLoopPresenter(componentResolver);
        }
    }
}
