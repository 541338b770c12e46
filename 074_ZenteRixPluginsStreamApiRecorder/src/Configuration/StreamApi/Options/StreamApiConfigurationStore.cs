/*
 * Keeps stream API configurations in a list and mirrors it to the file at FilePath through the
 * repository. Add, AddRange and any Remove that finds a match each save the whole list.
 * GetStreamApiConfigurations replaces the list with what the file holds, or with an empty list
 * when no file exists. Get searches only the cached list, so it finds nothing from the file until
 * a full read has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options
{
	internal class StreamApiConfigurationStore : IStreamApiConfigurationStore
	{
		private readonly IStreamApiConfigurationRepository streamApiConfigurationRepository;
		private readonly IFileSystemProvider fileSystemProvider;
		private List<IStreamApiConfiguration> streamApiConfigurations;

		public StreamApiConfigurationStore(IStreamApiConfigurationRepository streamApiConfigurationRepository,
			IFileSystemProvider fileSystemProvider)
		{
			this.streamApiConfigurationRepository = streamApiConfigurationRepository;
			this.fileSystemProvider = fileSystemProvider;
			streamApiConfigurations = new List<IStreamApiConfiguration>();
		}
		public string FilePath
		{
			get;
			set;
		}

		public void Add(IStreamApiConfiguration streamApiConfiguration)
		{
			streamApiConfigurations.Add(streamApiConfiguration);
			streamApiConfigurationRepository.Save(FilePath, streamApiConfigurations);
		}

		public void AddRange(IReadOnlyList<IStreamApiConfiguration> newStreamApiConfigurations)
		{
			streamApiConfigurations.AddRange(newStreamApiConfigurations);
			streamApiConfigurationRepository.Save(FilePath, streamApiConfigurations);
		}

		public IStreamApiConfiguration Get(Guid uniqueGuid)
		{
			return streamApiConfigurations.FirstOrDefault(x => x.UniqueGuid == uniqueGuid);
		}

		public List<IStreamApiConfiguration> GetStreamApiConfigurations()
		{
			// The field is replaced here and the same list is returned, so the caller holds the
			// very list that later Add and Remove calls change and save.
			streamApiConfigurations = fileSystemProvider.FileExists(FilePath)
				? streamApiConfigurationRepository.Load(FilePath)
				: new List<IStreamApiConfiguration>();

			return streamApiConfigurations;
		}

		public void Remove(IStreamApiConfiguration streamApiConfiguration)
		{
			// Matches by UniqueGuid, not by reference, so a reloaded copy of a configuration still
			// removes the stored entry; with no match the method returns without saving.
			var indexOfStreamHandler = streamApiConfigurations.FindIndex(x =>
				x.UniqueGuid == streamApiConfiguration.UniqueGuid);

			if (indexOfStreamHandler < 0)
			{
				return;
			}

			streamApiConfigurations.RemoveAt(indexOfStreamHandler);
			streamApiConfigurationRepository.Save(FilePath, streamApiConfigurations);
		}
	}
}
