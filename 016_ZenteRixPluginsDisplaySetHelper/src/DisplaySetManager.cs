/*
 * Keeps one display set provider per scope, keyed by the scope identity string, and answers
 * lookups for a scope's display sets and view models. Providers are registered through
 * InitialiseDisplaySetProvider, which keeps whichever provider was registered first, and they are
 * disposed when removed. Lookups for an unregistered scope log a warning and return an empty list,
 * so callers can enumerate the result without null checks.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;

using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

#nullable enable

namespace ZenteRix.Plugins.DisplaySetHelper
{
    public sealed class DisplaySetManager : IDisplaySetManager
    {
        /// <summary>
        /// Keyed by IScopeIdentity.Identity with the default ordinal string comparison, so two
        /// scope objects with the same identity string share one provider.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDisplaySetProvider> displaySetProvidersByIdentifier;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        public DisplaySetManager(ILogger logger, ISignalBus signalBus)
        {
            this.signalBus = signalBus;
            this.logger = logger;
            this.displaySetProvidersByIdentifier = new ConcurrentDictionary<string, IDisplaySetProvider>();
        }

        /// <summary>
        /// Null means no provider is registered for that identity; the other lookups and
        /// SetIsUserDeletingParameter build on this result.
        /// </summary>
        public IDisplaySetProvider? GetDisplaySetProvider(IScopeIdentity scopeIdentity)
        {
            if (this.displaySetProvidersByIdentifier.TryGetValue(scopeIdentity.Identity, out var provider))
            {
                return provider;
            }

            return null;
        }

        public IEnumerable<IDisplaySet> GetDisplaySetsForScope(IScopeIdentity scopeIdentity)
        {
            var provider = this.GetDisplaySetProvider(scopeIdentity);
            if (provider is not null) { return provider.DisplaySets; }

            this.logger.Warning("Failed to get display sets for display: {0} as it's display set provider could not be found", scopeIdentity.Identity);

            // Return an empty collection rather than null to avoid a NullRefException
            return new List<IDisplaySet>();
        }

        public IEnumerable<IDisplaySetViewModel> GetDisplaySetViewModelsForScope(IScopeIdentity scopeIdentity)
        {
            var provider = this.GetDisplaySetProvider(scopeIdentity);
            if (provider is not null) { return provider.DisplaySetViewModels; }

            this.logger.Warning("Failed to get display set view models for display: {0} as it's display set provider could not be found", scopeIdentity.Identity);

            // Return an empty collection rather than null to avoid a NullRefException
            return new List<IDisplaySetViewModel>();
        }

        /// <summary>
        /// If the identity is already registered, the supplied provider is ignored and the stored
        /// one is returned, so callers should use the return value rather than their own argument.
        /// TryAdd fails only when another caller registered the same identity after the ContainsKey
        /// check; that case logs an error and returns null.
        /// </summary>
        public IDisplaySetProvider? InitialiseDisplaySetProvider(IScopeIdentity scopeIdentity, IDisplaySetProvider displaySetProvider)
        {
            if (this.displaySetProvidersByIdentifier.ContainsKey(scopeIdentity.Identity))
            {
                this.logger.Trace("Used existing display provider for ScopeIdentity: {0}", scopeIdentity.Identity);
                return this.displaySetProvidersByIdentifier[scopeIdentity.Identity];
            }

            if (this.displaySetProvidersByIdentifier.TryAdd(scopeIdentity.Identity, displaySetProvider))
            {
                this.logger.Trace("Added display set provider for ScopeIdentity: {0}", scopeIdentity.Identity);
                return displaySetProvider;
            }

            this.logger.Error("Error adding display set provider for ScopeIdentity: {0}", scopeIdentity.Identity);
            return null;
        }

        /// <summary>
        /// Unknown identities are only traced. A removed provider is disposed here, so whoever
        /// registered it must not use it afterwards. If another caller removed it first, TryRemove
        /// returns false and nothing is disposed.
        /// </summary>
        public void RemoveDisplaySetProvider(IScopeIdentity scopeIdentity)
        {
            if (!this.displaySetProvidersByIdentifier.ContainsKey(scopeIdentity.Identity))
            {
                this.logger.Trace("ScopeIdentity not found. ScopeIdentity: {0}", scopeIdentity.Identity);
                return;
            }

            if (this.displaySetProvidersByIdentifier.TryRemove(scopeIdentity.Identity, out var removed))
            {
                this.logger.Trace("Removed display set provider for ScopeIdentity: {0}", scopeIdentity.Identity);
                removed.Dispose();
            }
        }

        public void SetIsUserDeletingParameter(IScopeIdentity scopeIdentity, bool value)
        {
            var displaySetProvider = this.GetDisplaySetProvider(scopeIdentity);
            if (displaySetProvider is not null)
            {
                // Assigns only on an actual change, so setting the current value again leaves the
                // provider untouched.
                if (displaySetProvider.IsUserDeletingParameter != value)
                {
                    displaySetProvider.IsUserDeletingParameter = value;
                }
            }
            else
            {
                this.logger.Warning("Failed to set IsUserDeletingParameter for scatterplot: {0} as it's display set provider could not be found.", scopeIdentity.Identity);
            }
        }
    }
}
