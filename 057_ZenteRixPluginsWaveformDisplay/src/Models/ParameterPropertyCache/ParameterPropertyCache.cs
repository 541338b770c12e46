/*
 * Keeps one trace-properties object per parameter instance identifier, guarded by a single lock so
 * that calls from different threads see a consistent dictionary. SyncParameterWithCache creates an
 * entry the first time an available parameter is seen and then refreshes its session and
 * properties. SyncAllParameters does this for every available parameter of every available,
 * non-background parameter set. Removing or clearing disposes entries as they leave, so callers
 * must not keep using an object after it has been removed.
 */
#region Using Directives

using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;

using System;
using System.Collections.Generic;
#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache
{
    internal sealed class ParameterPropertyCache : IParameterPropertyCache
    {
        private readonly ISessionService sessionService;
        private readonly object cacheLock = new object();
        private readonly Dictionary<Guid, IParameterTraceProperties> propertiesCache = new Dictionary<Guid, IParameterTraceProperties>();

        public ParameterPropertyCache(ISessionService sessionService)
        {
            this.sessionService = sessionService;
        }

        public void ClearCache()
        {
            lock (this.cacheLock)
            {
                foreach (var parameter in this.propertiesCache.Values)
                {
                    parameter.Dispose();
                }

                this.propertiesCache.Clear();
            }
        }

        public IParameterTraceProperties GetPropertiesForParameter(Guid parameterInstanceId)
        {
            IParameterTraceProperties properties;
            lock (this.cacheLock)
            {
                // Returns null when the identifier has no entry, since TryGetValue leaves the out
                // value at its default.
                this.propertiesCache.TryGetValue(parameterInstanceId, out properties);
            }

            return properties;
        }

        public void RemoveParameterFromCache(Guid parameterInstanceId)
        {
            lock (this.cacheLock)
            {
                // Unknown identifiers are ignored; a found entry is disposed before it is dropped
                // from the dictionary.
                this.propertiesCache.TryGetValue(parameterInstanceId, out var parameter);
                if (parameter != null)
                {
                    parameter.Dispose();
                    this.propertiesCache.Remove(parameterInstanceId);
                }
            }
        }

        public void SyncAllParameters(IParameterSetProvider parameterSetProvider, ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (parameterSetProvider?.ParameterSetControllers == null) return;
            // A null provider or container, or a missing collection on either, ends the call
            // without touching the cache; the container is not used beyond this check.
            if (compositeSessionContainerController?.CompositeSessions == null) return;

            foreach (var parameterSetController in parameterSetProvider.ParameterSetControllers)
            {
                if(!parameterSetController.IsAvailable || parameterSetController.IsBackgroundParameter)
                {
                    continue;
                }

                foreach (var parameter in parameterSetController.AvailableParameterControllers)
                {
                    this.SyncParameterWithCache(parameter);
                }
            }
        }

        public void SyncParameterWithCache(IParameterController parameterController)
        {
            lock (this.cacheLock)
            {
                // Unavailable parameters are neither added nor refreshed, but an entry already
                // cached for them stays.
                if (!parameterController.IsAvailable) return;

                if (!this.propertiesCache.TryGetValue(parameterController.InstanceIdentifier, out var parameter))
                {
                    parameter = new ParameterTraceProperties(this.sessionService, parameterController);
                    this.propertiesCache.Add(parameterController.InstanceIdentifier, parameter);
                }

                // Runs for new and existing entries alike, so every call resolves the session
                // again before copying properties.
                parameter.SyncPropertiesWithSession();
            }
        }
    }
}
