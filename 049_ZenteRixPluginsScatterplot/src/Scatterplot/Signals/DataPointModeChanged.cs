/*
 * Wraps a new ScatterplotDataPointMode in an immutable ISignal identified by the shared
 * DataPointModeChangedId Guid.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    internal sealed class DataPointModeChanged : ISignal
    {
        public DataPointModeChanged(ScatterplotDataPointMode dataPointMode)
        {
            DataPointMode = dataPointMode;
        }

        #region ISignal Members

        public System.Guid SignalId
        {
            // Every instance reports the same Guid, whatever mode it carries.
            get { return SignalIds.DataPointModeChangedId; }
        }

        #endregion

        public ScatterplotDataPointMode DataPointMode { get; }
    }
}
