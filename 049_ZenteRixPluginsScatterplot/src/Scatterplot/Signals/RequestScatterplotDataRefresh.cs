/*
 * Requests a scatterplot data refresh over a given timebase, sent as an ISignal identified by
 * RequestScatterplotDataRefreshId.
 */
using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    internal sealed class RequestScatterplotDataRefresh : ISignal
    {
        public RequestScatterplotDataRefresh(IDataRange timebase)
        {
            // The IDataRange reference is kept exactly as passed, including null.
            Timebase = timebase;
        }

        #region ISignal Members

        public Guid SignalId { get { return SignalIds.RequestScatterplotDataRefreshId; } }

        #endregion

        public IDataRange Timebase { get; }
    }
}
