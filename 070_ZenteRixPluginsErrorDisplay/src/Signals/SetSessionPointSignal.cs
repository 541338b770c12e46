/*
 * Signal carrying one composite session key and one timestamp. The constructor is internal and
 * both setters are private, so the values are fixed once the signal is built and are never
 * checked.
 */
using ZenteRix.Api.Core.Signals;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ErrorDisplay.Signals
{
    internal sealed class SetSessionPointSignal : SignalBase
    {
        #region Constructors

        internal SetSessionPointSignal(CompositeSessionKey compositeSessionKey, long timestamp)
        {
            CompositeSessionKey = compositeSessionKey;
            Timestamp = timestamp;
        }

        #endregion

        #region Properties

        public CompositeSessionKey CompositeSessionKey { get; private set; }

        public long Timestamp { get; private set; }

        #endregion
    }
}
