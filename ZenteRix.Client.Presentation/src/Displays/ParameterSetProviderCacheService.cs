using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IParameterSetProviderCacheService"/>: the parameter set providers of displays, by the identity of
    /// the display's scope; a later provider for a scope replaces the earlier one.
    /// </summary>
    public sealed class ParameterSetProviderCacheService : IParameterSetProviderCacheService
    {
        private readonly ConcurrentDictionary<string, IParameterSetProvider> providers = new ConcurrentDictionary<string, IParameterSetProvider>();

        public void AddParameterSetProviderToCache(IParameterSetProvider parameterSetProvider, IScopeIdentity scopeIdentity)
        {
            providers[scopeIdentity.Identity] = parameterSetProvider;
        }

        /// <summary>
        /// The provider cached for the scope; null when there is none.
        /// </summary>
        public IParameterSetProvider GetCachedParameterSetProvider(IScopeIdentity scopeIdentity)
        {
            return scopeIdentity?.Identity != null && providers.TryGetValue(scopeIdentity.Identity, out var provider) ? provider : null;
        }

        /// <summary>
        /// The parameter sets of the provider cached for the scope; none when there is no provider.
        /// </summary>
        public IEnumerable<IParameterSetController> GetCachedParameterSetsForScope(IScopeIdentity scopeIdentity)
        {
            return GetCachedParameterSetProvider(scopeIdentity)?.ParameterSetControllers ?? Enumerable.Empty<IParameterSetController>();
        }
    }
}
