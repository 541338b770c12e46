using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when a page is removed.
    /// </summary>
    public sealed class PageRemoved : SignalBase<IScopeIdentity>
    {
        public PageRemoved(IScopeIdentity scopeIdentity)
            : base(scopeIdentity)
        {
        }
    }
}
