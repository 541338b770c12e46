/*
 * Drives an invalidate, redraw and present cycle for a swap chain, and reports the outcome of each
 * cycle through a single stored completion callback. Invalidate stores the callback under a
 * non-blocking lock and hands off to the subclass's OnInvalidate. RedrawGraphics then runs the
 * update and draw delegates into the back buffer and, when something was drawn, asks the presenter
 * for a present. Present refreshes the front buffer and reports the final status.
 * invalidateInterlock guards the callback and the disabled and shutdown flags, and status
 * callbacks are never invoked while this object holds it. Interactive graphics take a separate
 * pending-flag path, and ForceRedraw merges repeated requests into follow-up invalidations.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Threading;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Work;
using ZenteRix.Graphics.Api;
using LineStyle = ZenteRix.Graphics.Api.LineStyle;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer
{
    internal abstract class GraphicsRendererBase : DisposableBindableBase, IGraphicsRenderer, IGraphicsPresentable
    {
        /// <summary>
        /// One frame at 60 Hz (1000/60 ms); both the update interval and the maximum update
        /// interval start from this value.
        /// </summary>
        private static readonly TimeSpan DefaultUpdateInterval = TimeSpan.FromMilliseconds(1000.0d / 60);
        private readonly IGraphicsFont diagnosticsFont;
        /// <summary>
        /// Either the caller's draw delegate or, with diagnostics on, a wrapper that also draws the
        /// overlay; RedrawBackBuffer invokes it between BeginDraw and EndDraw.
        /// </summary>
        private readonly Action<IGraphics> drawGraphics;
        private readonly Action<IGraphics> drawInteractiveGraphics;
        /// <summary>
        /// Guards invalidationStatusCallback, isDisabled and isShutdown. Invalidate tries it only
        /// once and reports InProgress when it is busy, while the redraw, render and state-changing
        /// paths wait for it; RedrawGraphics holds it across the whole update and back-buffer draw.
        /// </summary>
        private readonly Interlock.ILock invalidateInterlock = Interlock.CreateLock();
        private readonly IGraphicsPresenter graphicsPresenter;
        private readonly RenderingStatistics renderingStatistics = new RenderingStatistics();
        private readonly Func<IGraphics, RenderType> updateGraphics;
        /// <summary>
        /// Set when an interactive redraw is requested and cleared when it is rendered, so only the
        /// first request between presents asks the presenter for one.
        /// </summary>
        private Event drawInteractiveGraphicsPending;
        /// <summary>
        /// Counts ForceRedraw calls since the current forced invalidation started; only the call
        /// that moves it from 0 to 1 invalidates, and OnForceRedrawComplete resets it and issues
        /// one more redraw when it went above 1.
        /// </summary>
        private int forceRedrawPendingCount;
        /// <summary>
        /// Set by RedrawGraphics after a successful back-buffer draw and consumed by
        /// RenderFrontBuffer; while it is set, the invalidation's callback stays stored and is
        /// reported only once the front buffer is refreshed.
        /// </summary>
        private Event frontBufferRenderPending;
        /// <summary>
        /// Non-null while an invalidation is in progress; holding at most one callback is what
        /// makes a second Invalidate report Invalidated instead of starting again.
        /// </summary>
        private Action<InvalidationStatus> invalidationStatusCallback;
        private bool isDisabled;
        private bool isShutdown;
        private TimeSpan maximumUpdateInterval = DefaultUpdateInterval;
        private bool renderGraphicsEnabled = true;
        private bool renderInteractiveGraphicsEnabled = true;
        private bool updateGraphicsEnabled = true;
        private TimeSpan updateInterval = DefaultUpdateInterval;

        protected GraphicsRendererBase(ILogger logger,
                                       IDispatcherSchedulerProvider schedulerProvider,
                                       IGraphicsFactory graphicsFactory,
                                       IGraphicsPresenter graphicsPresenter,
                                       GraphicsOptions graphicsOptions,
                                       Func<IGraphics, RenderType> updateGraphics,
                                       Action<IGraphics> drawGraphics,
                                       Action<IGraphics> drawInteractiveGraphics)
        {
            Logger = logger;
            SchedulerProvider = schedulerProvider;
            this.graphicsPresenter = graphicsPresenter;
            // The factory also receives this renderer, and its result must implement
            // ISwapChainInternal or the cast throws here.
            SwapChain = (ISwapChainInternal)graphicsFactory.CreateSwapChain(logger, graphicsOptions, this);

            this.updateGraphics = updateGraphics;
            this.drawInteractiveGraphics = drawInteractiveGraphics;

            // The wrapper draws the overlay after the caller's delegate so the text lands on top;
            // if the caller's delegate throws, the overlay is skipped for that frame.
            if (graphicsOptions.DrawDiagnostics)
            {
                diagnosticsFont = new GraphicsFont("Arial", 12);
                this.drawGraphics = graphics =>
                {
                    drawGraphics(graphics);
                    DrawDiagnosticOverlay(graphics);
                };
            }
            else
            {
                this.drawGraphics = drawGraphics;
            }
        }

        public event EventHandler<ClientDetailsChangedEventArgs> ClientDetailsChanged;

        public event EventHandler<InvalidationStatusChangedEventArgs> InvalidateComplete;

        public event EventHandler<IRenderingStatistics> RenderingStatisticsChanged;

        public event EventHandler ShutdownComplete;

        public IGraphicsFrontBuffer FrontBuffer => SwapChain.FrontBuffer;

        public IInteractiveGraphicsLayer InteractiveGraphicsLayer { get; set; }

        public bool IsDrawInteractiveGraphicsPending => drawInteractiveGraphicsPending.IsSet();

        public bool IsInvalidationInProgress
        {
            get
            {
                // Reports busy if another thread holds the lock, which during RedrawGraphics
                // covers the whole redraw, or if a callback is still stored and waiting for its
                // front-buffer render. The TryLock releases on dispose only if it acquired the
                // lock.
                using (var iLock = new Interlock.TryLock(invalidateInterlock))
                {
                    if (!iLock.IsLocked || (invalidationStatusCallback != null))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True only for these four Direct3D and Direct2D subsystems; any other subsystem counts as
        /// not DirectX.
        /// </summary>
        public bool IsRenderingWithDirectX
            => (SwapChain.SwapChainSubSystem == SwapChainSubSystem.ImageSourceDirect3D) ||
               (SwapChain.SwapChainSubSystem == SwapChainSubSystem.ImageSourceDirect2D) ||
               (SwapChain.SwapChainSubSystem == SwapChainSubSystem.Win32HwndDirect3D) ||
               (SwapChain.SwapChainSubSystem == SwapChainSubSystem.WindowsFormsDirect3D);

        protected ILogger Logger { get; }

        public TimeSpan MaximumUpdateInterval
        {
            get
            {
                return maximumUpdateInterval;
            }
            set
            {
                // The presenter is told only on a real change; setting the same value again does
                // nothing.
                if (maximumUpdateInterval != value)
                {
                    maximumUpdateInterval = value;
                    graphicsPresenter.UpdateIntervalsChanged(this);
                }
            }
        }

        public bool RendererEnabled
        {
            get
            {
                return !isDisabled;
            }
            set
            {
                // Captured under the lock and invoked after it is released, so disabling reports
                // Disabled to an invalidation already in flight.
                Action<InvalidationStatus> currentInvalidationStatusCallback = null;

                try
                {
                    using (var iLockWait = new Interlock.WaitForLock(invalidateInterlock))
                    {
                        // Re-enabling only clears the flag and schedules no redraw, so nothing is
                        // drawn until the next Invalidate or ForceRedraw.
                        if (value)
                        {
                            if (isDisabled)
                            {
                                isDisabled = false;
                            }
                        }
                        else
                        {
                            if (!isDisabled)
                            {
                                // Disabling drops the stored callback, cancels the presenter,
                                // clears both pending flags and the force-redraw count, and clears
                                // the swap chain's graphics, all in one lock hold. A later
                                // RenderFrontBuffer then finds nothing pending, and a later
                                // RedrawGraphics finds no callback to report.
                                currentInvalidationStatusCallback = invalidationStatusCallback;
                                invalidationStatusCallback = null;
                                graphicsPresenter.Cancel(this);
                                frontBufferRenderPending.Reset();
                                drawInteractiveGraphicsPending.Reset();
                                Interlocked.Exchange(ref forceRedrawPendingCount, 0);
                                SwapChain.ClearGraphics();
                                isDisabled = true;
                            }
                        }
                    }
                }
                finally
                {
                    if (currentInvalidationStatusCallback != null)
                    {
                        currentInvalidationStatusCallback(InvalidationStatus.Disabled);
                    }
                    // Raised on every set, even when the value did not change and even if the body
                    // threw.
                    OnPropertyChanged("RendererEnabled");
                }
            }
        }

        public bool RenderGraphicsEnabled
        {
            get
            {
                return renderGraphicsEnabled;
            }

            set
            {
                SetProperty(ref renderGraphicsEnabled, value);
            }
        }

        public IRenderingStatistics RenderingStatistics => renderingStatistics;

        public bool RenderInteractiveGraphicsEnabled
        {
            get
            {
                return renderInteractiveGraphicsEnabled;
            }

            set
            {
                SetProperty(ref renderInteractiveGraphicsEnabled, value);
            }
        }

        protected IDispatcherSchedulerProvider SchedulerProvider { get; }

        IGraphicsSwapChain IGraphicsRenderer.SwapChain => SwapChain;

        protected ISwapChainInternal SwapChain { get; }

        public bool UpdateGraphicsEnabled
        {
            get
            {
                return updateGraphicsEnabled;
            }

            set
            {
                SetProperty(ref updateGraphicsEnabled, value);
            }
        }

        public TimeSpan UpdateInterval
        {
            get
            {
                return updateInterval;
            }
            set
            {
                // Same change-only notification as MaximumUpdateInterval.
                if (updateInterval != value)
                {
                    updateInterval = value;
                    graphicsPresenter.UpdateIntervalsChanged(this);
                }
            }
        }

        /// <summary>
        /// Runs in order: the front buffer first, which completes any pending invalidation, then
        /// the interactive layer, then the statistics listeners; each render step returns early
        /// when its pending flag was not set.
        /// </summary>
        public void Present()
        {
            RenderFrontBuffer();
            RenderInteractiveGraphics();
            RenderingStatisticsChanged?.Invoke(this, renderingStatistics);
        }

        public void ForceRedraw()
        {
            // Example: three calls during one redraw leave the count at 3; only the first started
            // Invalidate, and OnForceRedrawComplete sees 3 > 1 and issues exactly one more.
            if (Interlocked.Increment(ref forceRedrawPendingCount) == 1)
            {
                Invalidate(OnForceRedrawComplete);
            }
        }

        public bool Invalidate(Action<InvalidationStatus> onComplete = null)
        {
            // Without a caller callback, the outcome goes to the InvalidateComplete event.
            Action<InvalidationStatus> completeAction = onComplete ?? NotifyInvalidateComplete;
            InvalidationStatus? refusedStatus = null;

            using (var iLockTry = new Interlock.TryLock(invalidateInterlock))
            {
                // Another thread holds the lock for a redraw, render or state change, so this call
                // reports InProgress at once, synchronously, and queues nothing.
                if (!iLockTry.IsLocked)
                {
                    completeAction(InvalidationStatus.InProgress);
                    return false;
                }

                // Precedence is shutdown, then disabled, then an already stored callback; only
                // when none applies is this call's callback stored and the invalidation started.
                if (isShutdown)
                {
                    refusedStatus = InvalidationStatus.Shutdown;
                }
                else if (isDisabled)
                {
                    refusedStatus = InvalidationStatus.Disabled;
                }
                else if (invalidationStatusCallback != null)
                {
                    refusedStatus = InvalidationStatus.Invalidated;
                }
                else
                {
                    invalidationStatusCallback = completeAction;
                }
            }

            // A refused invalidation is reported once the lock is released, so the callback may
            // disable or shut down the renderer.
            if (refusedStatus.HasValue)
            {
                completeAction(refusedStatus.Value);
                return false;
            }

            // The refresh frame started here ends in RedrawGraphics when the cycle ends early, or
            // in RenderFrontBuffer after the front buffer is refreshed.
            renderingStatistics.RefreshFps.OnFrameStart();
            OnInvalidate();
            return true;
        }

        public void RedrawInteractiveGraphics()
        {
            // Nothing is requested when there is no layer or no draw delegate, or when interactive
            // rendering is off.
            if ((InteractiveGraphicsLayer == null) ||
                (drawInteractiveGraphics == null) ||
                !RenderInteractiveGraphicsEnabled)
            {
                return;
            }

            // Only the request that sets the flag asks for a present; further requests made before
            // the flag is reset are absorbed into it.
            if (drawInteractiveGraphicsPending.SetAndReturnIfWasNotSet())
            {
                graphicsPresenter.Present(this);
            }
        }

        /// <summary>
        /// Draws interactive graphics straight into the given surface rather than through the
        /// layer; failures are logged, and the pending flag is cleared and the frame counted either
        /// way.
        /// </summary>
        public void RedrawInteractiveGraphics(IGraphics graphics)
        {
            try
            {
                drawInteractiveGraphics?.Invoke(graphics);
            }
            catch (Exception ex)
            {
                Logger.Error("RenderInteractiveGraphics failed.", ex);
            }
            finally
            {
                drawInteractiveGraphicsPending.Reset();
                renderingStatistics.TotalRenderedInteractiveFramesValue += 1;
            }
        }

        public void SetClientDetails(ClientDetails clientDetails)
        {
            // A false result from the swap chain means no change, and nothing is raised.
            if (!SwapChain.SetClientDetails(clientDetails))
            {
                return;
            }

            // A handler that sets Handled takes over the response; otherwise the renderer forces
            // its own redraw.
            if (!NotifyClientDetailsChanged())
            {
                ForceRedraw();
            }
        }

        public void Shutdown()
        {
            var shutdown = false;

            // Only the first call changes state and then runs OnShutdown and ShutdownComplete
            // outside the lock. Unlike disabling through RendererEnabled, shutdown leaves any
            // stored callback in place, and RedrawGraphics or RenderFrontBuffer report Shutdown to
            // it if they still run.
            using (var iLockWait = new Interlock.WaitForLock(invalidateInterlock))
            {
                if (!isShutdown)
                {
                    if (!isDisabled)
                    {
                        graphicsPresenter.Cancel(this);
                        isDisabled = true;
                    }

                    shutdown = true;
                    isShutdown = true;
                }
            }

            if (shutdown)
            {
                OnShutdown();
                ShutdownComplete?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disposal goes through Shutdown, so disposing a renderer that is already shut down does
        /// nothing more.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            Shutdown();
        }

        /// <summary>
        /// Called by Invalidate after the callback is stored and after the lock is released.
        /// </summary>
        protected abstract void OnInvalidate();

        protected abstract void OnShutdown();

        /// <summary>
        /// Runs one update and back-buffer draw for the stored invalidation. Each return inside the
        /// using block releases the lock before the finally runs, so the callback is invoked
        /// unlocked. A status still InProgress in the finally means a front-buffer render is
        /// pending and the callback stays stored; any other status ends the refresh frame and is
        /// reported here.
        /// </summary>
        protected void RedrawGraphics()
        {
            Action<InvalidationStatus> currentInvalidationStatusCallback = null;
            var invalidationStatus = InvalidationStatus.InProgress;

            try
            {
                using (var iLockWait = new Interlock.WaitForLock(invalidateInterlock))
                {
                    currentInvalidationStatusCallback = invalidationStatusCallback;

                    if (isShutdown)
                    {
                        invalidationStatusCallback = null;
                        invalidationStatus = InvalidationStatus.Shutdown;
                        return;
                    }

                    if (isDisabled)
                    {
                        invalidationStatusCallback = null;
                        invalidationStatus = InvalidationStatus.Disabled;
                        return;
                    }

                    try
                    {
                        // False when nothing reached the back buffer, for example with no
                        // graphics, updates off, rendering off, or an update that asked only for
                        // interactive graphics; the cycle then completes here without a present.
                        if (!RedrawFrame())
                        {
                            invalidationStatusCallback = null;
                            invalidationStatus = InvalidationStatus.Complete;
                            return;
                        }

                        // Only the first successful redraw before a present asks the presenter; a
                        // second redraw before then overwrites the back buffer and shares the same
                        // pending render.
                        if (frontBufferRenderPending.SetAndReturnIfWasNotSet())
                        {
                            graphicsPresenter.Present(this);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the update delegate, or rethrown by RedrawBackBuffer,
                        // end the cycle as Error instead of propagating.
                        Logger.Error("RedrawGraphics failed.", ex);
                        invalidationStatusCallback = null;
                        invalidationStatus = InvalidationStatus.Error;
                        return;
                    }
                }
            }
            finally
            {
                if (invalidationStatus != InvalidationStatus.InProgress)
                {
                    renderingStatistics.RefreshFps.OnFrameEnd();

                    if (currentInvalidationStatusCallback != null)
                    {
                        currentInvalidationStatusCallback(invalidationStatus);
                    }
                }
            }
        }

        private void DrawDiagnosticOverlay(IGraphics graphics)
        {
            var sb = new System.Text.StringBuilder();
            // Produces text such as "Win32HwndDirect3D, 1.20/3.45ms, 59.80fps": last update time,
            // last redraw time, then rendered frames per second, each to two decimals.
            sb.AppendFormat("{0}, ", SwapChain.SwapChainSubSystem);
            sb.AppendFormat("{0:0.00}/", renderingStatistics.LastUpdateTimeInMs);
            sb.AppendFormat("{0:0.00}ms, ", renderingStatistics.LastRedrawTimeInMs);
            sb.AppendFormat("{0:0.00}fps", renderingStatistics.RenderedFramesPerSecond);
            graphics.Draw(sb.ToString(), GraphicsPoint.Origin, diagnosticsFont, AtlasColors.Yellow, new AtlasColor(128, 0, 0));
        }

        private bool DrawErrorOverlay(IGraphics graphics)
        {
            try
            {
                // Marks a failed frame by clearing it to white and drawing a red cross from corner
                // to corner across the client's pixel size.
                graphics.Clear(AtlasColors.White);
                graphics.DrawLine(0, 0, graphics.ClientDetails.PixelWidth, graphics.ClientDetails.PixelHeight, LineStyle.Solid, 1, AtlasColors.Red);
                graphics.DrawLine(graphics.ClientDetails.PixelWidth, 0, 0, graphics.ClientDetails.PixelHeight, LineStyle.Solid, 1, AtlasColors.Red);
            }
            catch
            {
                // If drawing the marker fails, this returns false, and RedrawBackBuffer then
                // rethrows the original exception.
                return false;
            }
            return true;
        }

        private bool NotifyClientDetailsChanged()
        {
            var clientDetailsChangedEventArgs = new ClientDetailsChangedEventArgs(SwapChain.FrontBuffer.ClientDetails);
            ClientDetailsChanged?.Invoke(this, clientDetailsChangedEventArgs);
            return clientDetailsChangedEventArgs.Handled;
        }

        private void NotifyInvalidateComplete(InvalidationStatus status)
        {
            InvalidateComplete?.Invoke(this, new InvalidationStatusChangedEventArgs(status));
        }

        private void OnForceRedrawComplete(InvalidationStatus status)
        {
            // The count is reset before the decision, so a ForceRedraw issued here or by the
            // scheduled retry starts a fresh invalidation at 1.
            var morePending = Interlocked.Exchange(ref forceRedrawPendingCount, 0) > 1;

            // After a finished cycle, another pass is needed only if more requests arrived during
            // it.
            if ((status == InvalidationStatus.Complete) || (status == InvalidationStatus.Error))
            {
                if (morePending)
                {
                    ForceRedraw();
                }
            }
            else if ((status == InvalidationStatus.InProgress) || (status == InvalidationStatus.Invalidated))
            {
                // Another invalidation owned the renderer, so the forced redraw is retried later
                // on the background dispatcher instead of now; Disabled and Shutdown fall through
                // and drop the request.
                Scheduler.Schedule(SchedulerProvider.BackgroundDispatcher, ForceRedraw);
            }
        }

        private bool RedrawBackBuffer()
        {
            // Returning false makes RedrawFrame report that nothing was drawn, so RedrawGraphics
            // completes without a present.
            if (!RenderGraphicsEnabled)
            {
                return false;
            }

            // BeginDraw is paired with EndDraw in the finally, even when both the delegate and the
            // error marker fail.
            SwapChain.BeginDraw();
            try
            {
                drawGraphics(SwapChain.Graphics);
            }
            catch (Exception ex)
            {
                // A failing draw delegate leaves the error marker as the frame, which still counts
                // as drawn; the exception escapes only when the marker itself cannot be drawn.
                if (DrawErrorOverlay(SwapChain.Graphics))
                {
                    Logger.Trace("RedrawBackBuffer failed.", ex);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                SwapChain.EndDraw();
            }
            return true;
        }

        private bool RedrawFrame()
        {
            var renderType = RenderType.None;

            // A fresh graphics init requests both layers, whatever the update delegate later
            // returns.
            if (SwapChain.InitGraphics())
            {
                renderType = RenderType.RenderGraphics | RenderType.RenderInteractiveGraphics;
            }

            // Checked after InitGraphics, so initialisation still happens while updates are off,
            // but nothing is drawn.
            if ((SwapChain.Graphics == null) || !UpdateGraphicsEnabled)
            {
                return false;
            }

            if (updateGraphics != null)
            {
                try
                {
                    renderingStatistics.UpdateFps.OnFrameStart();
                    // The update delegate's flags are OR'd onto any init flags. Example: with no
                    // init and an update returning only RenderInteractiveGraphics, an interactive
                    // redraw is requested, the back buffer is skipped, and RedrawFrame returns
                    // false.
                    renderType |= updateGraphics(SwapChain.Graphics);
                }
                finally
                {
                    renderingStatistics.UpdateFps.OnFrameEnd();
                }
            }
            else
            {
                // Without an update delegate, every frame redraws both layers.
                renderType = RenderType.RenderGraphics | RenderType.RenderInteractiveGraphics;
            }

            // This only files a request; the interactive layer is drawn later by Present, not into
            // the back buffer here.
            if (renderType.HasFlag(RenderType.RenderInteractiveGraphics))
            {
                RedrawInteractiveGraphics();
            }

            var result = false;

            // An item changed on demand draws in the graphics layer.
            if (renderType.HasFlag(RenderType.RenderGraphics) || renderType.HasFlag(RenderType.OnDemand))
            {
                try
                {
                    renderingStatistics.RedrawFps.OnFrameStart();
                    result = RedrawBackBuffer();
                }
                finally
                {
                    renderingStatistics.RedrawFps.OnFrameEnd();
                }
            }
            return result;
        }

        private void RenderFrontBuffer()
        {
            // Only a redraw that set the flag gets a front-buffer refresh; resetting it consumes
            // the request, so the next successful redraw can ask for another present.
            if (!frontBufferRenderPending.ResetAndReturnIfWasSet())
            {
                return;
            }

            var status = InvalidationStatus.Complete;
            Action<InvalidationStatus> currentInvalidationStatusCallback;

            try
            {
                renderingStatistics.RenderFps.OnFrameStart();
                SwapChain.RefreshFrontBuffer();
            }
            catch (Exception ex)
            {
                Logger.Error("RenderFrontBuffer failed.", ex);
                status = InvalidationStatus.Error;
            }
            finally
            {
                renderingStatistics.RenderFps.OnFrameEnd();
                // Ends the refresh frame opened in Invalidate, so refresh time spans from
                // invalidate to front buffer.
                renderingStatistics.RefreshFps.OnFrameEnd();
                using (var iLockWait = new Interlock.WaitForLock(invalidateInterlock))
                {
                    // Clearing the callback under the lock is what lets the next Invalidate start;
                    // a shutdown or disable that happened in the meantime overrides the refresh's
                    // own status.
                    currentInvalidationStatusCallback = invalidationStatusCallback;
                    invalidationStatusCallback = null;

                    if (isShutdown)
                    {
                        status = InvalidationStatus.Shutdown;
                    }
                    else if (isDisabled)
                    {
                        status = InvalidationStatus.Disabled;
                    }
                }

                if (currentInvalidationStatusCallback != null)
                {
                    currentInvalidationStatusCallback(status);
                }
            }
        }

        private void RenderInteractiveGraphics()
        {
            // The flag is reset before drawing, so a request made while the layer draws sets it
            // again and asks for another present.
            if (!drawInteractiveGraphicsPending.ResetAndReturnIfWasSet())
            {
                return;
            }

            if ((InteractiveGraphicsLayer == null) || (drawInteractiveGraphics == null))
            {
                return;
            }

            try
            {
                InteractiveGraphicsLayer.Draw(drawInteractiveGraphics, SwapChain.FrontBuffer.ClientDetails);
            }
            catch (Exception ex)
            {
                Logger.Error("RenderInteractiveGraphics failed.", ex);
            }
            finally
            {
                // Counted even when drawing failed.
                renderingStatistics.TotalRenderedInteractiveFramesValue += 1;
            }
        }
    }
}
