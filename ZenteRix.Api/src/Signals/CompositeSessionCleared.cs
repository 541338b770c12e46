using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The sessions of a composite session of a set were cleared.
    /// </summary>
    public sealed class CompositeSessionCleared : SignalBase
    {
        /// <summary>
        /// Identifies the cleared composite session by its set and by its own identifier. Both are
        /// stored as given.
        /// </summary>
        public CompositeSessionCleared(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            CompositeSessionIdentifier compositeSessionIdentifier)
        {
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            CompositeSessionIdentifier = compositeSessionIdentifier;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionIdentifier { get; }
    }
}
