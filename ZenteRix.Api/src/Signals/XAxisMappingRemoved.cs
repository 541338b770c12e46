using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The x-axis mapping configuration of the scope was removed.
    /// </summary>
    public sealed class XAxisMappingRemoved : SignalBase<IScopeIdentity>
    {
        public XAxisMappingRemoved(IScopeIdentity scopeIdentity)
            : base(scopeIdentity)
        {
        }
    }
}
