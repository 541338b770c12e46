/*
 * Keeps one display set provider per scope and sends each scope's reads and setting changes to
 * that provider. Providers are stored in a concurrent dictionary keyed by the scope identity's
 * Identity string. InitialiseDisplaySetProvider must register a provider before the getters and
 * setters can find it. Until then, and after RemoveDisplaySetProvider, the getters log a warning
 * and return an empty list or false, and the setters log a warning and change nothing. Removing a
 * provider also disposes it. A change to UseZAxis is the only change sent out on the signal bus.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    internal sealed class ScatterplotDisplaySetManager : IScatterplotDisplaySetManager
    {
        /// <summary>
        /// Keyed by IScopeIdentity.Identity rather than by the identity object, so two identity
        /// objects with equal strings share one provider.
        /// </summary>
        private readonly ConcurrentDictionary<string, IScatterplotDisplaySetProvider> displaySetProvidersByIdentifier;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        public ScatterplotDisplaySetManager(ILogger logger, ISignalBus signalBus)
        {
            this.signalBus = signalBus;
            this.logger = logger;
            displaySetProvidersByIdentifier = new ConcurrentDictionary<string, IScatterplotDisplaySetProvider>();
        }

        public IScatterplotDisplaySetProvider GetDisplaySetProvider(IScopeIdentity scopeIdentity)
        {
            // Returns null instead of throwing when no provider is registered. Every other lookup
            // in this class checks for that null to take its warning path.
            return displaySetProvidersByIdentifier.TryGetValue(scopeIdentity.Identity, out IScatterplotDisplaySetProvider displaySetProvider) ? displaySetProvider : null;
        }

        public IEnumerable<IScatterplotDisplaySet> GetDisplaySetsForScope(IScopeIdentity scopeIdentity)
        {
            IScatterplotDisplaySetProvider displaySetProvider = GetDisplaySetProvider(scopeIdentity);
            if (displaySetProvider != null)
            {
                return displaySetProvider.DisplaySets;
            }
            logger.Warning("Failed to get scatterplot display sets for display: {0} as it's display set provider could not be found", scopeIdentity.Identity);
            // A new empty list is returned on each miss, so callers can enumerate the result
            // without a null check.
            return new List<IScatterplotDisplaySet>();
        }

        public IEnumerable<IScatterplotDisplaySetViewModel> GetDisplaySetViewModelsForScope(IScopeIdentity scopeIdentity)
        {
            IScatterplotDisplaySetProvider displaySetProvider = GetDisplaySetProvider(scopeIdentity);
            if (displaySetProvider != null)
            {
                return displaySetProvider.DisplaySetViewModels;
            }
            logger.Warning("Failed to get scatterplot display set view models for display: {0} as it's display set provider could not be found", scopeIdentity.Identity);
            return new List<IScatterplotDisplaySetViewModel>();
        }

        public bool GetUseZAxis(IScopeIdentity scopeIdentity)
        {
            IScatterplotDisplaySetProvider displaySetProvider = GetDisplaySetProvider(scopeIdentity);
            if (displaySetProvider != null)
            {
                return displaySetProvider.UseZAxis;
            }
            logger.Warning("Failed to get UseZAxis for scatterplot: {0} as it's display set provider could not be found.", scopeIdentity.Identity);
            // False is also the answer for an unknown scope, so a caller cannot tell a missing
            // provider from a Z axis that is switched off.
            return false;
        }

        /// <summary>
        /// Returns the provider actually stored for the scope, so callers must use the return value
        /// and not their argument. For example, calling with provider A and then provider B for the
        /// same identity returns A both times, and B is never stored. Null comes back only when the
        /// add fails.
        /// </summary>
        public IScatterplotDisplaySetProvider InitialiseDisplaySetProvider(IScopeIdentity scopeIdentity, IScatterplotDisplaySetProvider displaySetProvider)
        {
            if (displaySetProvidersByIdentifier.ContainsKey(scopeIdentity.Identity))
            {
                logger.Trace("Used existing scatterplot display provider for ScopeIdentity: {0}", scopeIdentity.Identity);
                return displaySetProvidersByIdentifier[scopeIdentity.Identity];
            }
            if (displaySetProvidersByIdentifier.TryAdd(scopeIdentity.Identity, displaySetProvider))
            {
                logger.Trace("Added scatterplot display set provider for ScopeIdentity: {0}", scopeIdentity.Identity);
                return displaySetProvider;
            }
            logger.Error("Error adding scatterplot display set provider for ScopeIdentity: {0}", scopeIdentity.Identity);
            return null;
        }

        public void RemoveDisplaySetProvider(IScopeIdentity scopeIdentity)
        {
            // An unknown scope is only traced, not warned about, so removing the same scope twice
            // just writes a trace line the second time.
            if (!displaySetProvidersByIdentifier.ContainsKey(scopeIdentity.Identity))
            {
                logger.Trace("ScopeIdentity not found. ScopeIdentity: {0}", scopeIdentity.Identity);
                return;
            }
            if (displaySetProvidersByIdentifier.TryRemove(scopeIdentity.Identity, out IScatterplotDisplaySetProvider displaySetProvider))
            {
                logger.Trace("Removed scatterplot display set provider for ScopeIdentity: {0}", scopeIdentity.Identity);
                // Only the provider that this call took out of the dictionary is disposed.
                displaySetProvider.Dispose();
            }
        }

        public void SetIsUserDeletingParameter(IScopeIdentity scopeIdentity, bool value)
        {
            IScatterplotDisplaySetProvider displaySetProvider = GetDisplaySetProvider(scopeIdentity);
            if (displaySetProvider != null)
            {
                // The provider is assigned only when the value actually differs, so setting the
                // same value again leaves the provider untouched.
                if (displaySetProvider.IsUserDeletingParameter != value)
                {
                    displaySetProvider.IsUserDeletingParameter = value;
                }
            }
            else
            {
                logger.Warning("Failed to set IsUserDeletingParameter for scatterplot: {0} as it's display set provider could not be found.", scopeIdentity.Identity);
            }
        }

        public void SetUseParameterColors(IScopeIdentity scopeIdentity, bool value)
        {
            IScatterplotDisplaySetProvider displaySetProvider = GetDisplaySetProvider(scopeIdentity);
            if (displaySetProvider != null)
            {
                // Unlike the other setters, this one assigns without comparing first and sends no
                // signal.
                displaySetProvider.UseParameterColors = value;
            }
            else
            {
                logger.Warning("Failed to set UseParameterColors for scatterplot: {0} as it's display set provider could not be found.", scopeIdentity.Identity);
            }
        }

        public void SetUseZAxis(IScopeIdentity scopeIdentity, bool value)
        {
            IScatterplotDisplaySetProvider displaySetProvider = GetDisplaySetProvider(scopeIdentity);
            if (displaySetProvider != null)
            {
                // The comparison guards the signal. For example, setting true on a provider that
                // is already true sends no UseZAxisChanged.
                if (displaySetProvider.UseZAxis != value)
                {
                    displaySetProvider.UseZAxis = value;
                    // The signal is sent after the provider is updated, so a handler that calls
                    // GetUseZAxis for this scope reads the new value.
                    signalBus.Send(new UseZAxisChanged(new UseZAxisChangedDetails(scopeIdentity, value)));
                }
            }
            else
            {
                logger.Warning("Failed to set UseZAxis for scatterplot: {0} as it's display set provider could not be found.", scopeIdentity.Identity);
            }
        }
    }
}
