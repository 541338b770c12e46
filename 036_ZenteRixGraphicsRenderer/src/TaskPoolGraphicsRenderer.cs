/*
 * Runs each redraw as a separate work item on the provider's task-pool scheduler instead of
 * keeping a dedicated thread. There is no wait loop or event here, so every invalidation queues
 * its own call to RedrawGraphics. Shutdown only disposes the swap chain.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using System.Reactive.Concurrency;

namespace ZenteRix.Graphics.Renderer
{
    internal sealed class TaskPoolGraphicsRenderer : GraphicsRendererBase
    {

        #region Constructors

        public TaskPoolGraphicsRenderer(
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
        }

        #endregion

        #region Methods

        protected override void OnInvalidate()
        {
            // Each call queues a new redraw, with no coalescing of calls that arrive close
            // together.
            Scheduler.Schedule(this.SchedulerProvider.TaskPool, this.RedrawGraphics);
        }

        protected override void OnShutdown()
        {
            // Disposes the swap chain directly on the calling thread. Nothing here waits for
            // redraws already queued.
            this.SwapChain?.Dispose();
        }

        #endregion
    }
}
