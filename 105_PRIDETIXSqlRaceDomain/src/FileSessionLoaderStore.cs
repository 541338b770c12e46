/*
 * Finds the session loader for a file. It asks the file driver module first and wraps any driver
 * it finds in a Loader. Otherwise it falls back to MEF-composed loaders matched by file extension,
 * trying the FileType attribute before AssociateFileType. Loaders are cached per file path, and
 * one lock serialises every lookup and insert. UnloadAndRemove closes a cached loader's session
 * and evicts it from the cache, so a later request builds a new loader.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.FileDrivers;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain
{
	internal sealed class FileSessionLoaderStore : IFileSessionLoaderStore
	{
		private const string FileTypeAttribute = "FileType";
		private const string AssociateFileTypeAttribute = "AssociateFileType";
		private const string DependentFileTypesAttribute = "DependentFileTypes";

		private readonly IFileAdapter fileAdapter;
		private readonly FileDriverModule fileDriverModule;
		private readonly IMefCompositionFactory<ISessionLoader> mefCompositionFactory;
		private readonly object compositionLock = new object();
		private readonly IPathAdapter pathAdapter;
		/// <summary>
		/// Keyed by the exact path string, so two spellings of the same file get separate loaders.
		/// </summary>
		private readonly ConcurrentDictionary<string, ISessionLoader> retrievedSessionLoaders;

		public FileSessionLoaderStore(IMefCompositionFactory<ISessionLoader> mefCompositionFactory, IFileAdapter fileAdapter, IPathAdapter pathAdapter, FileDriverModule fileDriverModule)
		{
			this.mefCompositionFactory = mefCompositionFactory;
			this.fileAdapter = fileAdapter;
			this.pathAdapter = pathAdapter;
			this.fileDriverModule = fileDriverModule;
			this.retrievedSessionLoaders = new ConcurrentDictionary<string, ISessionLoader>();
		}

		public string AssociateFileTypeAttributeName
		{
			get { return AssociateFileTypeAttribute; }
		}

		public void AddPathAndCompose(string path)
		{
			this.mefCompositionFactory.AddPathAndCompose(path);
		}

		/// <summary>
		/// Returns all the available extensions in loaded modules (assemblies)
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetAllAvailableExtensions()
		{
			// Associate file types are included here but left out of GetAvailableExtensions, and
			// the combined list is not de-duplicated.
			var extensions = mefCompositionFactory.GetAttributeValues(FileTypeAttribute, AssociateFileTypeAttribute).ToList();
			extensions.AddRange(fileDriverModule.GetMappedExtensions());
			return extensions;
		}

		/// <summary>
		/// Returns all the available filetype extensions in loaded modules (assemblies)
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetAvailableExtensions()
		{
			var extensions = mefCompositionFactory.GetAttributeValues(FileTypeAttribute).ToList();
			extensions.AddRange(fileDriverModule.GetMappedExtensions());
			return extensions;
		}

		/// <summary>
		/// Gets the dependent file extensions.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetDependentFileExtensions()
		{
			// One attribute value can list several extensions separated by semicolons, e.g. "x;y;"
			// yields "x" and "y", and the empty trailing entry is dropped.
			return mefCompositionFactory.GetAttributeValues(DependentFileTypesAttribute)
				.ToList().SelectMany(s => s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// Gets the session loader for the passed in path.
		/// </summary>
		/// <param name="filePath">The path of the file to the load.</param>
		/// <param name="detailsOnly">if set to <c>true</c> the loader is neither taken from nor stored in the cache of retrieved loaders.</param>
		/// <returns></returns>
		public ISessionLoader GetSessionLoaderForFile(string filePath, bool detailsOnly)
		{
			// A missing file returns null before the cache is consulted, even if a loader for that
			// path is already cached.
			if (!fileAdapter.Exists(filePath))
			{
				return null;
			}

			lock (compositionLock)
			{
				ISessionLoader loader;

				// Details-only requests skip the cache and always build a new loader.
				if (!detailsOnly && retrievedSessionLoaders.TryGetValue(filePath, out loader))
				{
					return loader;
				}

				// The driver module may be null, in which case only MEF loaders are tried.
				var driver = fileDriverModule?.GetDriver(filePath);
				if (driver != null)
				{
					loader = new Loader(driver);
				}
				else
				{
					loader = mefCompositionFactory.GetLoadedTypeWithAttribute(FileTypeAttribute, pathAdapter.GetExtension(filePath));
					if (loader == null)
					{
						loader = mefCompositionFactory.GetLoadedTypeWithAttribute(AssociateFileTypeAttribute,
							pathAdapter.GetExtension(filePath));
					}
				}

				// If no driver and neither attribute matches, null is returned and nothing is
				// cached.
				if (loader == null)
				{
					return null;
				}

				// Loaders built for details-only requests are not cached, so they never replace a
				// loader already in use for that path.
				if (!detailsOnly)
				{
					retrievedSessionLoaders[filePath] = loader;
				}
				return loader;
			}
		}

		public void UnloadAndRemove(string fileSessionPath)
		{
			if (retrievedSessionLoaders.ContainsKey(fileSessionPath))
			{
				// The session is closed before removal, so the evicted loader is not left with an
				// open session.
				retrievedSessionLoaders[fileSessionPath].CloseSession();
				ISessionLoader thisSupposedToBeUnusedButNeedsToBeCaptured;
				retrievedSessionLoaders.TryRemove(fileSessionPath, out thisSupposedToBeUnusedButNeedsToBeCaptured);
			}
		}
	}
}
