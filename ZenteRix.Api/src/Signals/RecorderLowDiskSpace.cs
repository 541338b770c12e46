using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent by a recorder whose disk space falls below its threshold.
    /// </summary>
    public sealed class RecorderLowDiskSpace : SignalBase<RecorderLowDiskSpaceData>
    {
        public RecorderLowDiskSpace(RecorderLowDiskSpaceData data)
            : base(data)
        {
        }
    }
}
