/*
 * Stores a new maximum display-refresh interval on the scene context and applies the same value to
 * the graphics renderer.
 */
using System;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class DisplayRefreshMaximumUpdateIntervalChanged : UpdateLoopSignalBase<DisplayRefreshMaximumUpdateIntervalChanged, WaveformSceneUpdateContext>
    {
        public DisplayRefreshMaximumUpdateIntervalChanged(TimeSpan maximumUpdateInterval)
        {
            this.MaximumUpdateInterval = maximumUpdateInterval;
        }

        public TimeSpan MaximumUpdateInterval { get; }

        public override bool Execute(WaveformSceneUpdateContext context)
        {
            context.DisplayRefreshMaximumUpdateInterval = this.MaximumUpdateInterval;
            // The renderer takes the value back from the context after it is stored, so the
            // context and the renderer cannot hold different maxima once this signal has run.
            context.GraphicsRenderer.MaximumUpdateInterval = context.DisplayRefreshMaximumUpdateInterval;
            return true;
        }
    }
}
