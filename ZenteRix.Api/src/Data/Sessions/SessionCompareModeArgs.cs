using System;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The compare mode of a composite session of the set changed.
    /// </summary>
    public sealed class SessionCompareModeArgs : EventArgs
    {
        public SessionCompareModeArgs(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
        }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }
    }
}
