/*
 * Carries the state for one waveform scene update pass. It holds the renderer and graphics context
 * it was built with, plus settable fields for session data, redraw-signal tracking, axis and
 * overlay modes, and the last rendered frame. The constructor also sets the renderer's update
 * pacing from a fixed refresh rate.
 */
using System;

using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals;
using CommonDisplayProperties = ZenteRix.Api.Presentation.CommonDisplayProperties;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{

    internal sealed class WaveformSceneUpdateContext
    {
        /// <summary>
        /// Fixed 4 Hz rate from which the constructor derives both renderer intervals.
        /// </summary>
        public const CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz DisplayRefreshUpdateRateInHz =
            CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz.Hz4;

        public WaveformSceneUpdateContext(IGraphicsRenderer graphicsRenderer, IGraphicsContext graphicsContext)
        {
            GraphicsRenderer = graphicsRenderer;
            GraphicsContext = graphicsContext;

            // Since this is only going to be accessed by the update context, it's safe to initialize these this way.
            var referenceUpdateInterval = DisplayRefreshUpdateRateInHz.ConvertToTimeSpan();
            // UpdateInterval and MaximumUpdateInterval receive the same converted value, so both
            // start out equal.
            GraphicsRenderer.UpdateInterval = referenceUpdateInterval;
            GraphicsRenderer.MaximumUpdateInterval = referenceUpdateInterval;
        }

        public ClientDetails? ClientDetails { get; set; }
        public ICompositeSessionContainerController? CompositeSessionContainerController { get; set; }
        public int CompositeSessionCount { get; set; }
        public RequestRedraw? CurrentRequestRedrawSignal { get; set; }
        public Guid CurrentRequestRedrawTaskId { get; set; }
        /// <summary>
        /// Not set by the constructor and separate from the renderer's MaximumUpdateInterval; it
        /// stays TimeSpan.Zero until a caller assigns it.
        /// </summary>
        public TimeSpan DisplayRefreshMaximumUpdateInterval { get; set; }
        public IGraphicsContext GraphicsContext { get; }
        public IGraphicsRenderer GraphicsRenderer { get; }
        public bool InGenericXAxisMode { get; set; }
        public bool InOverlayMode { get; set; }
        public IFrameProperties? LastRenderedFrameProperties { get; set; }
        public int LeftToRightGapPercentage { get; set; }
        public RequestRedraw? MostRecentRequestRedrawSignal { get; set; }
        public UpdateMode Updates { get; set; }
    }
}
