/*
 * Carries a session key and its circuit data for refresh notices; ClearCache sends an empty key
 * and null data.
 */
using System;

namespace ZenteRix.Plugins.Circuit.Common
{
    public class CircuitInformationEventArgs : EventArgs
    {
        public CircuitInformationEventArgs(SELNEVO.Core.CompositeSessionKey compositeSessionKey, CircuitData circuitData)
        {
            CompositeSessionKey = compositeSessionKey;
            CircuitData = circuitData;
        }

        public CircuitData CircuitData { get; }

        public SELNEVO.Core.CompositeSessionKey CompositeSessionKey { get; }
    }
}
