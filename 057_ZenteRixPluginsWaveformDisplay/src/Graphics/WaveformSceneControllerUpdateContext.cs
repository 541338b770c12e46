/*
 * Holds the mutable state shared across controller update passes of the waveform scene: timebase
 * and lap values, cursor and axis modes, the last rendered frame, and bookkeeping for select-trace
 * signals. It has no behaviour of its own. Every member is a plain auto-property except the
 * throttler, which is created once along with the context.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Platform;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals;
using ZenteRix.Api;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class WaveformSceneControllerUpdateContext
    {
        /// <summary>
        /// Interval passed as the first argument to SelectTraceThrottler; despite its name it is a
        /// TimeSpan, here 250 ms.
        /// </summary>
        private static readonly TimeSpan ThrottleSelectTraceIntervalMilliseconds = TimeSpan.FromMilliseconds(250);

        public bool AllowHistoricReplay { get; set; }
        public ICompositeSessionContainerController? CompositeSessionContainerController { get; set; }
        public Guid CurrentSelectTraceTaskId { get; set; }
        public long? CurrentLapStartTime { get; set; }
        public long CurrentLeftToRightTimebaseEnd { get; set; }
        public long CurrentLeftToRightTimebaseStart { get; set; }
        public CursorMode CursorMode { get; set; }
        public bool DrawLeftToRight { get; set; }
        public bool InGenericXAxisMode { get; set; }            // is the X axis based on something besides time?
        public long LapDuration { get; set; }
        public IFrameProperties? LastRenderedFrameProperties { get; set; }
        /// <summary>
        /// Get-only, so the same throttler instance lives as long as the context.
        /// </summary>
        public Throttler SelectTraceThrottler { get; } = new Throttler(ThrottleSelectTraceIntervalMilliseconds, TimeSpan.Zero, false);
        public SelectTrace? MostRecentSelectTraceSignal { get; set; }
        public bool NextFrameInProgress { get; set; }               // is a new frame being processed?
        public UpdateMode Updates { get; set; }
        public IXAxisMappingInstance? XAxisMappingInstance { get; set; }
    }
}
