/*
 * Immutable pair of a waveform Guid and a flag saying whether statistics are shown for it; both
 * are set only by the constructor.
 */
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Signals
{
    public class ShowStatisticsPayload
    {
        public ShowStatisticsPayload(Guid waveformIdentifier, bool showStatistics)
        {
            WaveformIdentifier = waveformIdentifier;
            ShowStatistics = showStatistics;
        }

        public Guid WaveformIdentifier { get; }

        public bool ShowStatistics { get; }
    }
}
