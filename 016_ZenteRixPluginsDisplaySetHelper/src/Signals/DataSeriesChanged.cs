using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Tells that the data series of the display set with this identifier has changed.
    /// </summary>
    public sealed class DataSeriesChanged : ISignal
    {
        public DataSeriesChanged(Guid instanceIdentifier)
        {
            InstanceIdentifier = instanceIdentifier;
        }

        public Guid SignalId => SignalIds.DataSeriesChangedId;

        public Guid InstanceIdentifier { get; }
    }
}
