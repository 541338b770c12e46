using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Asks for the display sets' data to be refreshed over this time range.
    /// </summary>
    public sealed class RequestDataRefresh : ISignal
    {
        public RequestDataRefresh(IDataRange timebase)
        {
            Timebase = timebase;
        }

        public Guid SignalId => SignalIds.RequestDataRefreshId;

        public IDataRange Timebase { get; }
    }
}
