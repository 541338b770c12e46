using System;
using ZenteRix.Api.Core;

namespace ZenteRix.Api
{
    /// <summary>
    /// Event arguments that carry one scope identity, stored as given.
    /// </summary>
    public sealed class ScopeIdentityEventArgs : EventArgs
    {
        public ScopeIdentityEventArgs(IScopeIdentity scopeIdentity)
        {
            ScopeIdentity = scopeIdentity;
        }

        public IScopeIdentity ScopeIdentity { get; }
    }
}
