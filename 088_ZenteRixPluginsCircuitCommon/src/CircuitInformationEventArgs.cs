using System;

namespace ZenteRix.Plugins.Circuit.Common
{
    public class CircuitInformationEventArgs : EventArgs
    {
        /// <summary>
        /// A default key with null data, as sent by ClearCache, means every session should refresh.
        /// </summary>
        public CircuitInformationEventArgs(OCS.Core.CompositeSessionKey compositeSessionKey, CircuitData circuitData)
        {
            CompositeSessionKey = compositeSessionKey;
            CircuitData = circuitData;
        }

        public CircuitData CircuitData { get; }

        public OCS.Core.CompositeSessionKey CompositeSessionKey { get; }
    }
}
