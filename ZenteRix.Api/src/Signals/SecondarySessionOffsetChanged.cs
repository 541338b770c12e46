using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The manual offset of a (secondary) composite session of a set was changed.
    /// </summary>
    public sealed class SecondarySessionOffsetChanged : SignalBase
    {
        public SecondarySessionOffsetChanged(CompositeSessionKey compositeSessionKey,
            CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            CompositeSessionKey = compositeSessionKey;
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
        }

        public CompositeSessionKey CompositeSessionKey { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }
    }
}
