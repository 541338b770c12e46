using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Carries the newly chosen data point mode.
    /// </summary>
    public sealed class DataPointModeChanged : ISignal
    {
        public DataPointModeChanged(DataPointMode dataPointMode)
        {
            DataPointMode = dataPointMode;
        }

        /// <summary>
        /// Receivers tell this signal apart by this id, not by its type.
        /// </summary>
        public Guid SignalId => SignalIds.DataPointModeChangedId;

        public DataPointMode DataPointMode { get; }
    }
}
