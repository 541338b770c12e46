using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The lap a secondary session is compared on changed, so displays of its set re-read its data.
    /// </summary>
    public sealed class SecondarySessionCompareLapChanged : SignalBase
    {
        public SecondarySessionCompareLapChanged(CompositeSessionKey compositeSessionKey,
            CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            CompositeSessionKey = compositeSessionKey;
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
        }

        public CompositeSessionKey CompositeSessionKey { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }
    }
}
