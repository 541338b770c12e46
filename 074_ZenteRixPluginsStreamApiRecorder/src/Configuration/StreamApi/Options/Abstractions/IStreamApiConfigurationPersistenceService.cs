/*
 * Contract for a persisted collection of stream API configurations keyed by UniqueGuid;
 * UpdateFilePath sets the backing file, and the options view model calls it before GetAll in
 * LoadConfiguration.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions
{
	internal interface IStreamApiConfigurationPersistenceService
	{
		void AddRange(IReadOnlyList<IStreamApiConfiguration> streamApiConfigurations);
		void Add(IStreamApiConfiguration streamApiConfiguration);
		void Remove(IStreamApiConfiguration streamApiConfiguration);
		IStreamApiConfiguration Get(Guid uniqueGuid);
		IList<IStreamApiConfiguration> GetAll();
		void UpdateFilePath(string filePath);
	}
}
