using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Tells whether the primary composite session is now live.
    /// </summary>
    public sealed class IsLiveChanged : ISignal
    {
        public IsLiveChanged(bool isLive)
        {
            IsLive = isLive;
        }

        public Guid SignalId => SignalIds.IsLiveChangedId;

        public bool IsLive { get; }
    }
}
