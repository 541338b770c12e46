/*
 * Contract for writing a whole list of stream API configurations to a given file path and reading
 * it back.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions
{
	internal interface IStreamApiConfigurationRepository
	{
		void Save(string filePath, IReadOnlyList<IStreamApiConfiguration> newStreamingApiConfigurations);
		List<IStreamApiConfiguration> Load(string filePath);
	}
}
