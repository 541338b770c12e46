/*
 * Carries a new fixed sample count as an immutable ISignal identified by
 * FixedSampleCountChangedId.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    internal sealed class FixedSampleCountChanged : ISignal
    {
        public FixedSampleCountChanged(int sampleCount)
        {
            // No range check is made, so zero or negative counts are stored as given.
            SampleCount = sampleCount;
        }

        #region ISignal Members

        public System.Guid SignalId
        {
            get { return SignalIds.FixedSampleCountChangedId; }
        }

        #endregion

        public int SampleCount { get; }
    }
}
