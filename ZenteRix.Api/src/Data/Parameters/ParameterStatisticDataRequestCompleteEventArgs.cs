using System;

namespace ZenteRix.Api.Data.Parameters
{
    public sealed class ParameterStatisticDataRequestCompleteEventArgs : EventArgs
    {
        public ParameterStatisticDataRequestCompleteEventArgs(IParameterStatistics statistics, ILap lap)
        {
            Statistics = statistics;
            Lap = lap;
        }

        public IParameterStatistics Statistics { get; }

        /// <summary>
        /// The lap the statistics were asked for; null when they were asked for another range.
        /// </summary>
        public ILap Lap { get; }
    }
}
