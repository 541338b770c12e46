/*
 * Computes the alpha and scale values used to draw selected and non-selected traces for the
 * highlight, flash and pulse modes, and reports whether they changed. Update is called repeatedly
 * with the elapsed time, the current mode, the highlight alpha and the selected ids. A mode change
 * sets the throttler's interval, and after that values are recomputed only when the throttler
 * allows it. An empty selection restores fully visible, unscaled defaults and resets the mode to
 * None.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;

using ZenteRix.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Platform;

#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class TraceHighlighter : ITraceHighlighter
    {
        private const byte FullyVisibleAlpha = 255;
        private const byte InvisibleAlpha = 0;
        /// <summary>
        /// The pulse alpha runs from 55 up to 55 plus 200, which is 255, and back.
        /// </summary>
        private const byte PulseStartAlpha = 55;
        private const byte PulseDifferenceAlpha = 200;
        /// <summary>
        /// This is half a pulse cycle, because the cosine in EaseInOutSine repeats every 1600 ms.
        /// </summary>
        private const short PulseDurationMs = 800;
        private const double DefaultScaleFactor = 1.0;
        /// <summary>
        /// The pulse scale runs from 1 at the lowest alpha to 1 plus 3, which is 4, at full alpha.
        /// </summary>
        private const double AdditionalScaleFactor = 3.0;

        private readonly TimeSpan highlightThrottleInterval = TimeSpan.FromMilliseconds(500);
        private readonly TimeSpan flashUpdateInterval = TimeSpan.FromMilliseconds(400);
        private readonly TimeSpan pulseUpdateInterval = TimeSpan.FromMilliseconds(100);

        private readonly Throttler throttler = new Throttler(false);

        /// <summary>
        /// Starts empty, so the first non-empty selection counts as a change.
        /// </summary>
        private IList<Guid> selectedParameterIds;
        private byte highlightAlpha;

        private HighlightMode highlightMode;
        private TimeSpan timeSincePulseStarted;

        public TraceHighlighter()
        {
            SetDefaults();

            selectedParameterIds = new List<Guid>();
        }

        #region ITraceHighlighter Members

        public byte NonSelectedParametersAlpha { get; private set; }

        public double ScaleFactor { get; private set; }

        public byte SelectedParametersAlpha { get; private set; }

        public bool Update(TimeSpan elapsedTime, HighlightMode highlightMode, byte highlightAlpha,
            IEnumerable<Guid> selectedParametersIds)
        {
            IList<Guid> lastSelectedParameterIds = selectedParameterIds;

            // We store in a certain order to detect changes
            selectedParameterIds =
                selectedParametersIds.OrderBy(x => x).
                    ToList();

            // An empty selection returns true only on the call where a previous selection is
            // dropped. SetDefaults also sets the mode to None, so the next non-empty selection
            // passes through the mode-change branch again.
            if (selectedParameterIds.Count == 0)
            {
                if (lastSelectedParameterIds.Count != 0)
                {
                    SetDefaults();
                    return true;
                }

                return false;
            }

            this.highlightAlpha = highlightAlpha;

            // Highlight and None apply their alphas at once and return without advancing time.
            // Flash and Pulse fall through to the timed update, and Pulse restarts its clock.
            if (this.highlightMode != highlightMode)
            {
                this.highlightMode = highlightMode;

                switch (this.highlightMode)
                {
                    case HighlightMode.None:
                    case HighlightMode.Highlight:
                        throttler.UpdateInterval = highlightThrottleInterval;
                        return UpdateHighlightAlphas();
                    case HighlightMode.Flash:
                        throttler.UpdateInterval = flashUpdateInterval;
                        break;
                    case HighlightMode.Pulse:
                        throttler.UpdateInterval = pulseUpdateInterval;
                        timeSincePulseStarted = TimeSpan.Zero;
                        break;
                    default:
                        return false;
                }
            }

            // True when the timed update changed any value or when the sorted selection differs
            // from the previous one.
            return Update(elapsedTime) || !lastSelectedParameterIds.SequenceEqual(selectedParameterIds);
        }

        #endregion

        /// <summary>
        /// With the pulse constants, t 0 gives 55, t 400 gives 155, t 800 gives 255, and t 1600
        /// returns to 55. The result keeps oscillating because the pulse clock keeps growing.
        /// </summary>
        private static double EaseInOutSine(double t, double b, double c, double d)
        {
            #region Formula

            // c is the change b/w start and end.
            // e.g. start is 0, end is 100 -> c is 100
            // e.g. start is 50, end is 100 -> c is 50

            // b is the start value
            // t is the current time
            // d is the duration
            // if t is 0 you return b, as the start.

            #endregion

            return -c / 2 * (Math.Cos(Math.PI * t / d) - 1) + b;
        }

        private void SetDefaults()
        {
            highlightMode = HighlightMode.None;
            throttler.UpdateInterval = highlightThrottleInterval;
            NonSelectedParametersAlpha = FullyVisibleAlpha;
            SelectedParametersAlpha = FullyVisibleAlpha;
            ScaleFactor = DefaultScaleFactor;
        }

        private bool Update(TimeSpan elapsedTime)
        {
            // The pulse clock advances on every call, even when the throttler blocks
            // recomputation, so the pulse phase follows elapsed time.
            timeSincePulseStarted += elapsedTime;

            throttler.Update(elapsedTime);

            if (!throttler.CanUpdate)
            {
                return false;
            }

            return UpdateHighlightAlphas();
        }

        private bool UpdateHighlightAlphas()
        {
            byte previousSelectedParametersAlpha = SelectedParametersAlpha;
            byte previousNonSelectedParametersAlpha = NonSelectedParametersAlpha;
            double previousScaleFactor = ScaleFactor;

            switch (highlightMode)
            {
                case HighlightMode.Highlight:
                    SelectedParametersAlpha = FullyVisibleAlpha;
                    NonSelectedParametersAlpha = highlightAlpha;
                    ScaleFactor = DefaultScaleFactor;
                    break;
                case HighlightMode.Flash:
                    // Each allowed tick toggles selected traces between invisible and fully
                    // visible, so they blink at the flash interval.
                    SelectedParametersAlpha = SelectedParametersAlpha > InvisibleAlpha
                        ? InvisibleAlpha
                        : FullyVisibleAlpha;
                    NonSelectedParametersAlpha = FullyVisibleAlpha;
                    ScaleFactor = DefaultScaleFactor;
                    break;
                case HighlightMode.Pulse:
                    double milliseconds = timeSincePulseStarted.TotalMilliseconds;
                    // The eased value stays within 55 to 255, the pulse range.
                    SelectedParametersAlpha = (byte)EaseInOutSine(milliseconds,
                        PulseStartAlpha, PulseDifferenceAlpha, PulseDurationMs);
                    NonSelectedParametersAlpha = FullyVisibleAlpha;
                    // Example: alpha 155 gives 1 plus 3 times 100 over 200, which is 2.5.
                    ScaleFactor = DefaultScaleFactor + AdditionalScaleFactor *
                        ((SelectedParametersAlpha - PulseStartAlpha) / (double)PulseDifferenceAlpha);
                    break;
                default:
                    // None and any other mode restore the defaults.
                    SetDefaults();
                    break;
            }

            // ScaleFactor is compared with IsNot rather than with the != operator.
            return SelectedParametersAlpha != previousSelectedParametersAlpha ||
                   NonSelectedParametersAlpha != previousNonSelectedParametersAlpha ||
                   ScaleFactor.IsNot(previousScaleFactor);
        }
    }
}
