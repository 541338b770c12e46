using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// Keeps the parameter set providers of displays for reuse (handed to the display view models).
    /// </summary>
    public interface IParameterSetProviderCacheService
    {
        /// <summary>
        /// The provider kept for the display scope; null when none is kept.
        /// </summary>
        IParameterSetProvider GetCachedParameterSetProvider(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Keeps the provider for the display scope.
        /// </summary>
        void AddParameterSetProviderToCache(IParameterSetProvider parameterSetProvider, IScopeIdentity scopeIdentity);

        /// <summary>
        /// The parameter sets of the provider kept for the display scope; empty when none is kept.
        /// </summary>
        IEnumerable<IParameterSetController> GetCachedParameterSetsForScope(IScopeIdentity scopeIdentity);
    }
}
