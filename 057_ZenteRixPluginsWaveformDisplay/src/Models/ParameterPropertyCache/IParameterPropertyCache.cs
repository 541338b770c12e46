/*
 * Declares a cache of trace properties keyed by parameter instance id. Entries are read by id,
 * removed singly or all at once, and synced from one controller or from a whole parameter set.
 */
using System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache
{
    /// <summary>
    /// Manages the cache of parameter properties
    /// </summary>
    internal interface IParameterPropertyCache
    {
        void ClearCache();

        IParameterTraceProperties GetPropertiesForParameter(Guid parameterInstanceId);

        void RemoveParameterFromCache(Guid parameterInstanceId);

        void SyncAllParameters(IParameterSetProvider parameterSetProvider, ICompositeSessionContainerController compositeSessionContainerController);

        void SyncParameterWithCache(IParameterController parameterController);
    }
}
