using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Asks for the chart to be redrawn on the next update.
    /// </summary>
    public sealed class Invalidate : ISignal
    {
        public Guid SignalId => SignalIds.InvalidateId;
    }
}
