using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Graphics.Api
{
    /// <summary>
    /// Graphics view model base class.
    /// </summary>
    public abstract class GraphicsSceneBase : DisposableBase, IGraphicsScene
    {
        #region Fields

        /// <summary>
        /// Read only when the renderer is first created outside print mode, so changing the
        /// performance setting later has no effect on an existing renderer.
        /// </summary>
        private readonly IPerformanceSettingsProvider performanceSettingsProvider;

        private readonly List<IGraphicsItem> graphicsItems = new List<IGraphicsItem>();

        /// <summary>
        /// Created lazily by the GraphicsRenderer getter; stays null until the first invalidate,
        /// redraw or external access.
        /// </summary>
        private IGraphicsRenderer graphicsRenderer;

        private bool isActive;

        private bool shouldUpdate;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsSceneBase"/> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="schedulerProvider">Dispatcher scheduler provider.</param>
        /// <param name="graphicsPresenter">Graphics presenter.</param>
        /// <param name="graphicsFactory">Graphics factory.</param>
        /// <param name="performanceSettingsProvider">Performance settings provider.</param>
        protected GraphicsSceneBase(ILogger logger, IDispatcherSchedulerProvider schedulerProvider, IGraphicsPresenter graphicsPresenter, IGraphicsFactory graphicsFactory, IPerformanceSettingsProvider performanceSettingsProvider)
        {
            Logger = logger;
            SchedulerProvider = schedulerProvider;
            GraphicsPresenter = graphicsPresenter;
            GraphicsFactory = graphicsFactory;

            this.performanceSettingsProvider = performanceSettingsProvider;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsSceneBase"/> class with its services taken from the
        /// program's main container, for a scene built without them.
        /// </summary>
        protected GraphicsSceneBase()
        {
            var container = AtlasAutofacModule.MainModule.Container;
            Logger = container.Resolve<ILogger>();
            SchedulerProvider = container.Resolve<IDispatcherSchedulerProvider>();
            GraphicsPresenter = container.Resolve<IGraphicsPresenter>();
            GraphicsFactory = container.Resolve<IGraphicsFactory>();

            this.performanceSettingsProvider = container.Resolve<IPerformanceSettingsProvider>();
        }

        #endregion Constructors and Destructors

        #region Events

        /// <summary>
        /// Scene was successfully initialised and graphics were rendered.
        /// </summary>
        public event EventHandler Initialised;

        /// <summary>
        /// Graphics were invalidated.
        /// </summary>
        public event EventHandler Invalidated;

        #endregion Events

        #region Public Properties

        /// <summary>
        /// Gets graphics factory.
        /// </summary>
        public IGraphicsFactory GraphicsFactory { get; }

        /// <summary>
        /// Gets read-only graphics items collection.
        /// </summary>
        public IReadOnlyList<IGraphicsItem> GraphicsItems => this.graphicsItems;

        /// <summary>
        /// Gets graphics presenter.
        /// </summary>
        public IGraphicsPresenter GraphicsPresenter { get; }

        /// <summary>
        /// Gets default renderer.
        /// </summary>
        public IGraphicsRenderer GraphicsRenderer
        {
            get
            {
                // The renderer is built once and then reused, so switching IsInPrintMode after the
                // first access does not swap the swap chain.
                if (this.graphicsRenderer == null)
                {
                    if (IsInPrintMode)
                    {
                        // Print mode always uses the WPF drawing context, whatever the performance
                        // setting says.
                        var graphicsOptions = new GraphicsOptions(SwapChainSubSystem.WpfDrawingContext, false);
                        this.graphicsRenderer = GraphicsFactory.CreateTaskPoolRenderer(Logger, SchedulerProvider, GraphicsPresenter, graphicsOptions, UpdateGraphics, DrawGraphics, DrawInteractiveGraphics);
                    }
                    else
                    {
                        var rendererType = this.performanceSettingsProvider.GetRendererType();
                        var swapChain = ToSwapChain(rendererType);
                        var graphicsOptions = new GraphicsOptions(swapChain, false);
                        this.graphicsRenderer = GraphicsFactory.CreateTaskPoolRenderer(Logger, SchedulerProvider, GraphicsPresenter, graphicsOptions, UpdateGraphics, DrawGraphics, DrawInteractiveGraphics);
                    }

                    // Unsubscribed in OnDisposeManagedResources; the renderer's resize and client
                    // notifications drive item initialisation and reset.
                    this.graphicsRenderer.ClientDetailsChanged += HandleClientDetailsChanged;
                }

                return this.graphicsRenderer;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether scene is active or not.
        /// </summary>
        public bool IsActive
        {
            get => this.isActive;
            set
            {
                // Reset runs only on a real change, so setting the same value repeatedly does no
                // work.
                if (this.isActive != value)
                {
                    this.isActive = value;
                    Reset();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether scene is rendered in print mode or not.
        /// </summary>
        public bool IsInPrintMode { get; set; }

        /// <summary>
        /// Gets logger.
        /// </summary>
        public ILogger Logger { get; }

        /// <summary>
        /// Gets scheduler provider.
        /// </summary>
        public IDispatcherSchedulerProvider SchedulerProvider { get; }

        /// <summary>
        /// Gets or sets a value indicating whether graphic data is updated or not.
        /// </summary>
        public bool ShouldUpdate
        {
            get => this.shouldUpdate;
            set
            {
                if (this.shouldUpdate != value)
                {
                    this.shouldUpdate = value;
                    // Turning updates on triggers an immediate invalidate; turning them off does
                    // not, and the last frame stays on screen.
                    if (this.shouldUpdate)
                    {
                        Invalidate();
                    }
                }
            }
        }

        #endregion Public Properties

        #region Public Methods and Operators

        /// <summary>
        /// Invalidate.
        /// </summary>
        public bool Invalidate()
        {
            // OnInvalidate runs first, so handlers of Invalidated see the state after the renderer
            // has been asked to invalidate.
            var invalidated = OnInvalidate();

            Invalidated?.Invoke(this, EventArgs.Empty);

            return invalidated;
        }

        /// <summary>
        /// Redraw interactive graphics.
        /// </summary>
        public void RedrawInteractiveGraphics()
        {
            OnRedrawInteractiveGraphics();
        }

        /// <summary>
        /// Initialise graphics scene.
        /// </summary>
        /// <param name="shouldUpdate">Should graphic scene be updated.</param>
        /// <param name="isActive">Should graphic scene be active.</param>
        public void Initialise(bool shouldUpdate, bool isActive)
        {
            // Assigns the backing fields directly, so neither the Reset from IsActive nor the
            // Invalidate from ShouldUpdate fires during initialisation.
            this.shouldUpdate = shouldUpdate;
            this.isActive = isActive;
            OnInitialise();
            Initialised?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reset graphics scene.
        /// </summary>
        public void Reset()
        {
            OnReset();
        }

        /// <summary>
        /// Reset caches.
        /// </summary>
        public void ResetCaches()
        {
            OnResetCaches();
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Add graphics item.
        /// </summary>
        /// <param name="item">Graphics item.</param>
        protected void AddGraphicsItem(IGraphicsItem item)
        {
            this.graphicsItems.Add(item);
            // Re-sorting after every add keeps items in ascending Layer order, so draw and update
            // loops visit lower layers first and higher layers paint on top. List.Sort is not
            // stable, so items with equal Layer can change relative order.
            this.graphicsItems.Sort((x, y) => x.Layer.CompareTo(y.Layer));
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            if (this.graphicsRenderer != null)
            {
                // Unsubscribing before disposing stops a late client-details event from reaching a
                // half-disposed scene.
                this.graphicsRenderer.ClientDetailsChanged -= HandleClientDetailsChanged;
                this.graphicsRenderer.Dispose();
            }

            // Items are disposed after the renderer, so no draw callback can reach an item that
            // has already been disposed.
            RemoveAllItems();
        }

        /// <summary>
        /// Draw graphics.
        /// </summary>
        /// <param name="graphics">Graphics context.</param>
        protected virtual void OnDrawGraphics(IGraphics graphics)
        {
            if (!IsActive)
            {
                // An inactive scene is cleared with the default colour rather than keeping stale
                // content.
                graphics.Clear(default(AtlasColor));
                return;
            }

            foreach (var graphicsItem in GraphicsItems)
            {
                graphicsItem.DrawGraphics(graphics);
            }
        }

        /// <summary>
        /// Draw interactive graphics.
        /// </summary>
        /// <param name="graphics">Graphics context.</param>
        protected virtual void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (!IsActive)
            {
                return;
            }

            foreach (var graphicsItem in GraphicsItems)
            {
                graphicsItem.DrawInteractiveGraphics(graphics);
            }
        }

        /// <summary>
        /// Scene was initialised.
        /// </summary>
        protected virtual void OnInitialise()
        {
        }

        /// <summary>
        /// Invalidate.
        /// </summary>
        protected virtual bool OnInvalidate()
        {
            // Passing null asks the renderer for a general invalidation; this call creates the
            // renderer if it does not exist yet.
            return GraphicsRenderer.Invalidate(null);
        }

        /// <summary>
        /// Redraw interactive graphics.
        /// </summary>
        protected virtual void OnRedrawInteractiveGraphics()
        {
            GraphicsRenderer.RedrawInteractiveGraphics();
        }

        /// <summary>
        /// Reset.
        /// </summary>
        protected virtual void OnReset()
        {
            foreach (var graphicsItem in GraphicsItems)
            {
                graphicsItem.Reset();
            }
        }

        /// <summary>
        /// Reset caches.
        /// </summary>
        protected virtual void OnResetCaches()
        {
            foreach (var item in GraphicsItems)
            {
                item.ResetCaches();
            }
        }

        /// <summary>
        /// Set client details.
        /// </summary>
        /// <param name="clientDetails">Client details.</param>
        protected virtual bool OnSetClientDetails(ClientDetails clientDetails)
        {
            return false;
        }

        /// <summary>
        /// Update graphics.
        /// </summary>
        /// <param name="graphics">Graphics context.</param>
        /// <returns>Returns the combined render type required by the graphics items.</returns>
        protected virtual RenderType OnUpdateGraphics(IGraphics graphics)
        {
            // With updates off, items are not asked to update and None tells the renderer that
            // nothing needs re-rendering.
            if (!ShouldUpdate)
            {
                return RenderType.None;
            }

            var resultRenderType = RenderType.None;
            foreach (var graphicsItem in GraphicsItems)
            {
                // Each item's render-type flags are ORed together, so the result is the union of
                // everything any item needs.
                resultRenderType |= graphicsItem.Update(graphics);
            }

            return resultRenderType;
        }

        /// <summary>
        /// Remove all items.
        /// </summary>
        protected void RemoveAllItems()
        {
            // Goes backwards so RemoveAt does not shift the indices still to be visited; null
            // entries are removed without disposing.
            for (var i = this.graphicsItems.Count - 1; i >= 0; i--)
            {
                this.graphicsItems[i]?.Dispose();
                this.graphicsItems.RemoveAt(i);
            }
        }

        private void DrawGraphics(IGraphics graphics)
        {
            OnDrawGraphics(graphics);
        }

        private void DrawInteractiveGraphics(IGraphics graphics)
        {
            // Exceptions are logged and swallowed here so a failing interactive overlay cannot
            // break the renderer's draw loop; the main draw path has no such guard.
            try
            {
                OnDrawInteractiveGraphics(graphics);
            }
            catch (ObjectDisposedException e)
            {
                Logger.Error("Graphics context is disposed.", e);
            }
            catch (Exception e)
            {
                Logger.Error("Draw interactive graphics failed.", e);
            }
        }

        private void HandleClientDetailsChanged(object sender, ClientDetailsChangedEventArgs args)
        {
            // Zero or negative sizes, such as a collapsed or minimised host, are ignored so items
            // are never initialised against an empty surface.
            if (args.ClientDetails.PixelWidth <= 0 || args.ClientDetails.PixelHeight <= 0)
            {
                return;
            }

            args.Handled = OnSetClientDetails(args.ClientDetails);

            // Only items not yet initialised are initialised, so repeated resizes do not
            // initialise the same item twice; every resize still resets all items.
            foreach (var graphicsItem in GraphicsItems.Where(item => !item.IsInitialized))
            {
                graphicsItem.Initialize();
            }

            Reset();
        }

        private static SwapChainSubSystem ToSwapChain(RendererType rendererType)
        {
            switch (rendererType)
            {
                case RendererType.Bitmap:
                    return SwapChainSubSystem.ImageSourceBitmap;
                case RendererType.Direct2D:
                    return SwapChainSubSystem.ImageSourceDirect2D;
                case RendererType.WindowsFormsBitmap:
                    return SwapChainSubSystem.WindowsFormsBitmap;
                case RendererType.ImageSourceDirect3D:
                    return SwapChainSubSystem.ImageSourceDirect3D;
                case RendererType.WindowsFormsDirect3D:
                    return SwapChainSubSystem.WindowsFormsDirect3D;
                case RendererType.WPFDrawingContext:
                    return SwapChainSubSystem.WpfDrawingContext;
                default:
                    // A renderer type with no swap-chain mapping fails at renderer creation
                    // instead of falling back silently.
                    throw new ArgumentOutOfRangeException(nameof(rendererType));
            }
        }

        private RenderType UpdateGraphics(IGraphics graphics)
        {
            return OnUpdateGraphics(graphics);
        }

        #endregion Methods
    }
}
