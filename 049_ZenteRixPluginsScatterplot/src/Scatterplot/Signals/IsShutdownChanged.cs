/*
 * Carries the new shutdown state as an immutable, public ISignal identified by
 * IsShutdownChangedId, in the same shape as IsLiveChanged.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    public sealed class IsShutdownChanged : ISignal
    {
        public IsShutdownChanged(bool isShutdown)
        {
            IsShutdown = isShutdown;
        }

        #region ISignal Members

        public System.Guid SignalId
        {
            get
            {
                return SignalIds.IsShutdownChangedId;
            }
        }

        #endregion

        public bool IsShutdown { get; }
    }
}
