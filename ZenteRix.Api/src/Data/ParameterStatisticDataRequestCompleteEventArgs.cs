using System;

namespace ZenteRix.Api.Data
{
    public sealed class ParameterStatisticDataRequestCompleteEventArgs : EventArgs
    {
        public ParameterStatisticDataRequestCompleteEventArgs(IParameterStatistics statistics)
        {
            Statistics = statistics;
        }

        public IParameterStatistics Statistics { get; }
    }
}
