using System;

namespace ZenteRix.Api.Data.Parameters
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
