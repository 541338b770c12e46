using System;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class CompositeSessionRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// The key is optional and falls back to its type's default value, so handlers cannot count
        /// on it being set; both identifiers are always passed.
        /// </summary>
        public CompositeSessionRemovedEventArgs(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier, CompositeSessionKey compositeSessionKey = default)
        {
            CompositeSessionKey = compositeSessionKey;
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public CompositeSessionKey CompositeSessionKey { get; }
    }
}
