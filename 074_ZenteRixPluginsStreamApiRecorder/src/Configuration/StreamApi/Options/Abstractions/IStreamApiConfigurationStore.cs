/*
 * Contract for an in-memory list of stream API configurations tied to a settable file path;
 * StreamApiConfigurationStore saves the whole list after each change and reloads it on full reads.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions
{
    internal interface IStreamApiConfigurationStore
    {
        void Add(IStreamApiConfiguration streamApiConfiguration);
        void AddRange(IReadOnlyList<IStreamApiConfiguration> newStreamApiConfigurations);
        void Remove(IStreamApiConfiguration streamApiConfiguration);
        string FilePath { get; set; }
        IStreamApiConfiguration Get(Guid uniqueGuid);
        List<IStreamApiConfiguration> GetStreamApiConfigurations();
    }
}
