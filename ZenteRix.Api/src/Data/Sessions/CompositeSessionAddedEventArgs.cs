using System;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A composite session was added to a set.
    /// </summary>
    public sealed class CompositeSessionAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the identifiers of both the container and the added composite session, plus the
        /// session's key, so handlers need not look any of them up.
        /// </summary>
        public CompositeSessionAddedEventArgs(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier, CompositeSessionKey compositeSessionKey)
        {
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            CompositeSessionKey = compositeSessionKey;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public CompositeSessionKey CompositeSessionKey { get; }
    }
}
