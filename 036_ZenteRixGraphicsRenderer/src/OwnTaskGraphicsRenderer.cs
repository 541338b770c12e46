/*
 * Runs redraws on a dedicated loop started on the provider's new-thread scheduler. Invalidation
 * only signals an event, so any number of invalidations made before the loop wakes up is served by
 * one redraw. Shutdown signals a second event, blocks until the loop has disposed the swap chain
 * and reported completion, and then disposes the scheduled work.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using System.Reactive.Concurrency;
using System.Threading;

namespace ZenteRix.Graphics.Renderer
{
    internal sealed class OwnTaskGraphicsRenderer : GraphicsRendererBase
    {

        #region Fields

        /// <summary>
        /// Handle returned by the scheduler for the redraw loop. It is set to null after shutdown,
        /// so a second shutdown does nothing.
        /// </summary>
        private IDisposable backgroundTask;

        private readonly ManualResetEventSlim hasShutdownEvent = new ManualResetEventSlim(false);

        private readonly ManualResetEventSlim invalidateEvent = new ManualResetEventSlim(false);

        private readonly ManualResetEventSlim shutdownEvent = new ManualResetEventSlim(false);

        #endregion

        #region Constructors

        public OwnTaskGraphicsRenderer(
            ILogger logger,
            IDispatcherSchedulerProvider schedulerProvider,
            IGraphicsFactory graphicsFactory,
            IGraphicsPresenter graphicsPresenter,
            GraphicsOptions graphicsOptions,
            Func<IGraphics,RenderType> updateGraphics,
            Action<IGraphics> drawGraphics,
            Action<IGraphics> drawInteractiveGraphics)
            : base(logger,schedulerProvider,graphicsFactory,graphicsPresenter,graphicsOptions,
                updateGraphics,drawGraphics,drawInteractiveGraphics)
        {
            // Started in the constructor, so the loop waits on the events from the moment the
            // renderer exists.
            this.backgroundTask = Scheduler.Schedule(this.SchedulerProvider.NewThread,this.RedrawLoop);
        }

        #endregion

        #region Methods

        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();
            this.hasShutdownEvent.Dispose();
            this.invalidateEvent.Dispose();
            this.shutdownEvent.Dispose();
        }

        protected override void OnInvalidate()
        {
            this.invalidateEvent.Set();
        }

        protected override void OnShutdown()
        {
            if (this.backgroundTask != null)
            {
                this.shutdownEvent.Set();
                // Blocks until RedrawLoop has left its loop and disposed the swap chain on its own
                // thread.
                this.hasShutdownEvent.Wait();
                this.backgroundTask.Dispose();
                this.backgroundTask = null;
            }
        }

        private void RedrawLoop()
        {
            // Shutdown must stay at index 0. WaitAny reports the lowest signalled index, so
            // shutdown wins over a pending invalidation.
            var eventsToWaitOn = new[] {this.shutdownEvent.WaitHandle, this.invalidateEvent.WaitHandle};
            while (true)
            {
                int handle = WaitHandle.WaitAny(eventsToWaitOn);
                if (handle==0)
                {
                    break;
                }
                // Reset happens before the redraw, so an invalidation that arrives during
                // RedrawGraphics leaves the event set and causes one more pass.
                this.invalidateEvent.Reset();
                this.RedrawGraphics();
            }

            // Runs on the loop thread after its last redraw, and only then is hasShutdownEvent set
            // to release OnShutdown.
            this.SwapChain?.Dispose();
            this.hasShutdownEvent.Set();
        }

        #endregion
    }
}
