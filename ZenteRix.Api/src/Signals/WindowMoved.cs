using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when a display window moves to another page.
    /// </summary>
    public sealed class WindowMoved : SignalBase<IScopeIdentity>
    {
        public WindowMoved(IScopeIdentity scopeIdentity)
            : base(scopeIdentity)
        {
        }
    }
}
