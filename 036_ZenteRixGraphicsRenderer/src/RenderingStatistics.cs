/*
 * Tracks timing and frame counts for four stages (update, redraw, render and refresh), each in its
 * own FpsCalculator, plus a plain counter for interactive frames. All four calculators share one
 * Stopwatch, which starts after they are built, so they read the same clock. The read-only
 * properties forward values from the calculators, and the public fields are what other renderer
 * code updates directly. ToString formats everything into a multi-line summary.
 */
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using System.Diagnostics;
using System.Text;

namespace ZenteRix.Graphics.Renderer
{
    internal sealed class RenderingStatistics : IRenderingStatistics
    {
        #region Constructors

        public RenderingStatistics()
        {
            // One shared Stopwatch means every stage is timed against the same elapsed time.
            var stopwatch = new Stopwatch();
            this.RedrawFps = new FpsCalculator(stopwatch);
            this.RefreshFps = new FpsCalculator(stopwatch);
            this.RenderFps = new FpsCalculator(stopwatch);
            this.UpdateFps = new FpsCalculator(stopwatch);
            stopwatch.Start();
        }

        #endregion

        #region Properties

        /// <summary>
        /// These properties only read from the calculators. They store nothing of their own.
        /// </summary>
        public double LastRedrawTimeInMs => this.RedrawFps.LastFrameDuration;

        public double LastRefreshTimeInMs => this.RefreshFps.LastFrameDuration;

        public double LastRenderTimeInMs => this.RenderFps.LastFrameDuration;

        public double LastUpdateTimeInMs => this.UpdateFps.LastFrameDuration;
        
        public double RedrawnFramesPerSecond => this.RedrawFps.Fps;

        public double RefreshedFramesPerSecond => this.RefreshFps.Fps;

        public double RenderedFramesPerSecond => this.RenderFps.Fps;

        public long TotalRedrawnFrames => this.RedrawFps.TotalFrameCount;

        public long TotalRefreshedFrames => this.RefreshFps.TotalFrameCount;

        public long TotalRenderedFrames => this.RenderFps.TotalFrameCount;
        
        /// <summary>
        /// The interactive total is not backed by a calculator. It is just the raw field, which
        /// callers increment themselves.
        /// </summary>
        public long TotalRenderedInteractiveFrames => this.TotalRenderedInteractiveFramesValue;

        public long TotalUpdatedFrames => this.UpdateFps.TotalFrameCount;

        public double UpdatedFramesPerSecond => this.UpdateFps.Fps;
        

        #endregion

        #region Methods

        /// <summary>
        /// Produces five lines with no trailing newline. Durations and rates use two decimals, and
        /// AppendFormat without a provider formats them with the current culture.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("Times (ms): update {0:0.00}/redraw {1:0.00}/render {2:0.00}", this.LastUpdateTimeInMs, this.LastRedrawTimeInMs, this.LastRenderTimeInMs);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Back Buffer: updates {0}/redraws {1}", this.TotalUpdatedFrames, this.TotalRedrawnFrames);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Front Buffer: render {0}/interactive {1}", this.TotalRenderedFrames, this.TotalRenderedInteractiveFramesValue);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("UPS: {0:0.00}/DPS: {1:0.00}/RPS: {2:0.00}", this.UpdatedFramesPerSecond, this.RedrawnFramesPerSecond,this.RenderedFramesPerSecond);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Refreshes: {0}/{1:0.00}ms/{2:0.00}fps", this.TotalRefreshedFrames, this.LastRefreshTimeInMs,  this.RefreshedFramesPerSecond);
            return stringBuilder.ToString();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Public mutable fields, so the owning renderer can record frames on them in place.
        /// </summary>
        public FpsCalculator RedrawFps;

        public FpsCalculator RefreshFps;

        public FpsCalculator RenderFps;

        /// <summary>
        /// A plain long field, with no synchronisation in this class.
        /// </summary>
        public long TotalRenderedInteractiveFramesValue;

        public FpsCalculator UpdateFps;

        #endregion
    }
}
