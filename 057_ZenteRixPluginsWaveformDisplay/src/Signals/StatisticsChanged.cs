/*
 * Signal that carries a statistics update for one waveform. Its payload bundles the sender, the
 * waveform Guid, an enabled flag and the statistic options for each level, all read-only after
 * construction. The dictionary reference is kept as passed, so later changes by its owner show
 * through.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.WaveformDisplay.Signals
{
    public class StatisticsChanged : SignalBase<StatisticsChangedPayload>
    {
        public StatisticsChanged(StatisticsChangedPayload data) : base(data)
        {
        }
    }

    public class StatisticsChangedPayload
    {
        public StatisticsChangedPayload(
            object sender,
            Guid waveformIdentifier,
            bool isEnabled,
            IDictionary<StatisticLevel, StatisticOption> statistics)
        {
            Sender = sender;
            WaveformIdentifier = waveformIdentifier;
            IsEnabled = isEnabled;
            Statistics = statistics;
        }

        public bool IsEnabled { get; }
        public object Sender { get; }

        public Guid WaveformIdentifier { get; }

        public IDictionary<StatisticLevel, StatisticOption> Statistics { get; }
    }
}
