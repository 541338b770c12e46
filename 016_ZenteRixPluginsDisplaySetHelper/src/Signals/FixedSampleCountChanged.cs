using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Carries the new fixed number of samples a request.
    /// </summary>
    public sealed class FixedSampleCountChanged : ISignal
    {
        public FixedSampleCountChanged(int sampleCount)
        {
            SampleCount = sampleCount;
        }

        public Guid SignalId => SignalIds.FixedSampleCountChangedId;

        public int SampleCount { get; }
    }
}
