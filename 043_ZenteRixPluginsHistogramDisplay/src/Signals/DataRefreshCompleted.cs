/*
 * Signal reporting a finished data refresh, with the given task id exposed as its Guid Data
 * payload.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class DataRefreshCompleted : ISignal<Guid>
    {
        public DataRefreshCompleted(Guid taskId)
        {
            Data = taskId;
        }
        
        public Guid SignalId => SignalIds.DataRefreshCompletedId;
        public Guid Data { get; }
    }
}
