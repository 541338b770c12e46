using System;
using System.Threading;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Graphics.Api;

/// <summary>
/// Base for drawable items. OnUpdate runs only after initialization and only when a refresh is
/// pending.
/// </summary>
public abstract class GraphicsItemBase : DisposableBase, IGraphicsItem
{
    private const int NotPending = 0;
    private const int Pending = 1;

    /// <summary>
    /// Render target for the graphics item.
    /// </summary>
    private readonly IGraphicsRenderTarget renderTarget;
    
    /// <summary>
    /// Used when the window size has changed.
    /// </summary>
    private int isRefreshGraphicsPending = Pending;

    protected GraphicsItemBase(ILogger logger, IGraphicsRenderTarget target)
    {
        this.Logger = logger;
        this.renderTarget = target;
    }

    public event EventHandler? Updated;

    public bool Enabled { get; set; }

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Controls the order in which graphic items are initialized and rendered, represents the Z-axis of depth.
    ///
    /// On initialization, the graphical items are sorted by the layer property.
    ///
    /// On DrawGraphics/DrawInteractiveGraphics, the renderer should draw
    /// items with their layer priority in mind.
    /// </summary>
    public int Layer { get; set; }

    protected ILogger Logger { get; set; }

    void IGraphicsItem.DrawGraphics(IGraphics graphics) => this.OnDrawGraphics(graphics);

    void IGraphicsItem.DrawInteractiveGraphics(IGraphics graphics) => this.OnDrawInteractiveGraphics(graphics);

    void IGraphicsItem.Initialize()
    {
        if (this.IsInitialized)
        {
            return;
        }

        // Set before OnInitialize, so a reentrant Initialize returns early. Enabled becomes true
        // only after OnInitialize returns.
        this.IsInitialized = true;

        this.OnInitialize();

        this.Enabled = true;
    }

    void IGraphicsItem.Reset()
    {
        this.OnReset();
        // Reset always marks a refresh as pending and invalidates the render target.
        this.RefreshGraphics();
    }
    
    void IGraphicsItem.ResetCaches() => this.OnResetCaches();

    RenderType IGraphicsItem.Update(IGraphics graphics)
    {
        var result = RenderType.None;

        // The atomic swap clears the flag so only one Update consumes each refresh. Before
        // initialization the flag is left set, so the refresh stays pending.
        if (this.IsInitialized && Interlocked.CompareExchange(ref this.isRefreshGraphicsPending, NotPending, Pending) == Pending)
        {
            result = this.OnUpdate(graphics);
        }

        // Updated fires only when OnUpdate reports something to render.
        if (result != RenderType.None)
            this.Updated?.Invoke(this, EventArgs.Empty);

        return result;
    }

    /// <inheritdoc />
    protected override void OnDisposeManagedResources()
    {
    }

    protected virtual void OnDrawGraphics(IGraphics graphics)
    {
    }

    protected virtual void OnDrawInteractiveGraphics(IGraphics graphics)
    {
    }

    protected virtual void OnInitialize()
    {
    }

    protected virtual void OnReset()
    {
    }

    protected virtual void OnResetCaches()
    {
    }

    protected abstract RenderType OnUpdate(IGraphics graphics);

    protected void RedrawInteractiveGraphics()
    {
        this.renderTarget.RedrawInteractiveGraphics();
    }

    /// <summary>
    /// Called to refresh graphics.
    /// Because the parent control is immediate mode.
    /// WPF and WIn32 communicate separately.
    /// Internally, the client state is cached allowing decoupling from WPF/WIN32 when we want to be.
    ///
    /// When we want to update WPF, we have to ask WPF to update graphics and then we request an frame from WPF.
    /// WPF has two threads and if the render thread is busy, the request is placed at the end of a concurrent queue.
    /// We reduce the duplicate request of WPF graphics update via isRefreshGraphicsPending by only triggering once.
    ///
    /// We can tap into a variety of callbacks to update graphics.
    ///
    /// We do this primarily whenever a re-size event occurs.
    /// </summary>
    protected void RefreshGraphics()
    {
        // The flag is set before Invalidate so a render triggered by Invalidate sees the pending
        // refresh. Repeated calls before the next Update collapse into one OnUpdate.
        Interlocked.Exchange(ref this.isRefreshGraphicsPending, Pending);
        this.renderTarget.Invalidate();
    }
}
