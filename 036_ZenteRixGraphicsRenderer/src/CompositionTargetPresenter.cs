/*
 * Drives GraphicsPresenterBase.Present from WPF's per-frame CompositionTarget.Rendering event,
 * subscribing on construction and unsubscribing on disposal.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using System.Windows.Media;

namespace ZenteRix.Graphics.Renderer
{
    internal sealed class CompositionTargetPresenter : GraphicsPresenterBase
    {
        private TimeSpan prevRenderingTime;
        public CompositionTargetPresenter(ILogger logger) : base(logger)
        {
            CompositionTarget.Rendering += OnRender;
        }

        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();
            CompositionTarget.Rendering -= OnRender;
        }

        private void OnRender(object sender, EventArgs args)
        {
            TimeSpan renderingTime = ((RenderingEventArgs)args).RenderingTime;
            // Rendering can be raised more than once for the same frame; comparing RenderingTime
            // limits the work to one Present pass per distinct frame time.
            if (renderingTime == prevRenderingTime)
            {
                return;
            }
            prevRenderingTime = renderingTime;
            Present();
        }
    }
}
