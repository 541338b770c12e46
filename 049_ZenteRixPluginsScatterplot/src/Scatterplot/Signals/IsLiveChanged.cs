/*
 * Carries the new live state as an immutable, public ISignal identified by IsLiveChangedId.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    public sealed class IsLiveChanged : ISignal
    {
        public IsLiveChanged(bool isLive)
        {
            IsLive = isLive;
        }

        #region ISignal Members

        public System.Guid SignalId
        {
            get
            {
                return SignalIds.IsLiveChangedId;
            }
        }

        #endregion

        /// <summary>
        /// Set once in the constructor; the getter-only property cannot change afterward.
        /// </summary>
        public bool IsLive { get; }
    }
}
