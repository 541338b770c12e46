/*
 * Turns session files into session keys, summaries and epoch dates by asking a composed store of
 * loader plug-ins for the loader that matches each file. The constructor points that store at a
 * SessionDlls folder beside the executing assembly, so later calls depend on what was composed
 * there. GetSessionLoader keeps one loader per file path and re-raises its three events as this
 * object's own; ClearSessionLoaders or Dispose detaches and closes those loaders. Summary loading
 * takes a fresh loader from the store each time, prepares the file, reads its information and
 * builds a FileSessionSummary marked Indexed.
 */
using System.ComponentModel.Composition;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Repositories.FileSessions;
using PRIDETIX.SqlRace.Domain.SessionProcessing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	internal sealed class FileSessionLoader
		: IFileSessionLoader
	{
		/// <summary>
		/// Subfolder, relative to the executing assembly's folder, that is handed to the loader
		/// store for plug-in composition.
		/// </summary>
		private const string SessionDllsFolder = "SessionDlls";

		private readonly ISessionFileAdapter fileAdapter;
		/// <summary>
		/// Loaders cached by exact file path, filled by GetSessionLoader and emptied by
		/// ClearSessionLoaders; each cached loader has this object's forwarding handlers attached.
		/// </summary>
		private readonly IDictionary<string, ISessionLoader> fileSessionLoaders;
		private readonly IFileSessionLoaderStore fileSessionLoaderStore;
		private readonly IPathAdapter pathAdapter;
		private bool disposed;
		/// <summary>
		/// Remembers, per lower-cased extension, whether files of that type are associates, so
		/// IsAssociateSession builds a loader only the first time an extension is seen.
		/// </summary>
		private readonly IDictionary<string, bool> extensionIsAssociateMap = new Dictionary<string, bool>();

		public FileSessionLoader(IFileSessionLoaderStore fileSessionLoaderStore, ISessionFileAdapter fileAdapter, IAssemblyInfoProvider assemblyInfoProvider, IPathAdapter pathAdapter)
		{
			this.fileSessionLoaderStore = fileSessionLoaderStore;
			fileSessionLoaders = new ConcurrentDictionary<string, ISessionLoader>();
			this.fileAdapter = fileAdapter;
			this.pathAdapter = pathAdapter;

			// If no directory can be taken from the assembly location, no plug-in path is added
			// and only an error is logged.
			var folderPath = Path.GetDirectoryName(assemblyInfoProvider.GetExecutingAssemblyLocation());

			if (!string.IsNullOrEmpty(folderPath))
			{
				var combinedPath = Path.Combine(folderPath, SessionDllsFolder);
				this.fileSessionLoaderStore.AddPathAndCompose(combinedPath);
			}
			else
			{
				Log.Error("FileSessionLoader: Unable to get the executing assemblies folder path.");
			}

		}

		public event EventHandler<FileSessionConfigurationAvailableEventArgs> OnFileSessionConfigurationAvailableEvent;
		public event EventHandler<FileSessionConfigurationLoadedEventArgs> OnFileSessionConfigurationLoadedEvent;
		public event EventHandler<FileSessionFileLoadedEventArgs> OnFileSessionFileLoadedEvent;

		public void Dispose()
		{
			Dispose(true);
		}

		public SessionKey ComputeKey(string file)
		{
			// The store's dependent file extensions are passed along with the file, so the adapter
			// builds the key from both.
			return fileAdapter.ComputeKey(file, GetDependentFileExtensions());
		}

		public SessionKey ComputeLegacyKey(string file, ulong startTime, ulong endTime)
		{
			return fileAdapter.ComputeLegacyKey(file, startTime, endTime);
		}

		public IEnumerable<string> GetAllAvailableExtensions()
		{
			return fileSessionLoaderStore.GetAllAvailableExtensions();
		}

		public IEnumerable<string> GetAvailableExtensions()
		{
			return fileSessionLoaderStore.GetAvailableExtensions();
		}

		public DateTime? GetEpochForSessionFile(string path)
		{
			// Asks for a details-only loader that is not cached here; a null loader means no
			// plug-in matched or composition failed, and the caller gets null instead of a date.
			var sessionLoader = fileSessionLoaderStore.GetSessionLoaderForFile(path, true);
			if (sessionLoader is null)
			{
				Log.Debug("MEF Composition for [{0}] Failed", path);
				return null;
			}
			return sessionLoader.GetSessionEpochDate();
		}

		public ISessionLoader GetSessionLoader(string filePath, bool detailsOnly)
		{
			ISessionLoader sessionLoader;
			fileSessionLoaders.TryGetValue(filePath, out sessionLoader);
			// A cached loader is reused unless it was prepared for details only and the caller now
			// wants full data; for example, a call with detailsOnly true caches a loader, and a
			// later call for the same path with false drops it and fetches a new one.
			if (sessionLoader is null || (sessionLoader.IsPreparedForDetailsOnly && !detailsOnly))
			{
				if (sessionLoader != null)
					fileSessionLoaders.Remove(filePath);

				// The new loader is cached and wired to the forwarding handlers only when the
				// store returns one; on null nothing is cached and null is returned.
				sessionLoader = fileSessionLoaderStore.GetSessionLoaderForFile(filePath, detailsOnly);
				
				if (sessionLoader != null)
				{
					fileSessionLoaders.Add(filePath, sessionLoader);
					sessionLoader.OnFileSessionConfigurationAvailableEvent += loader_OnFileSessionConfigurationAvailableEvent;
					sessionLoader.OnFileSessionConfigurationLoadedEvent += loader_OnFileSessionConfigurationLoadedEvent;
					sessionLoader.OnFileSessionFileLoadedEvent += loader_OnFileSessionFileLoadedEvent;
				}
			}
			return sessionLoader;
		}

		public bool IsAssociateSession(string fileSessionPath)
		{
			// Lower-casing makes the cache key case-insensitive, so extensions that differ only in
			// case share one entry.
			var candidateAssociateType = pathAdapter.GetExtension(fileSessionPath).ToLower();

			if (extensionIsAssociateMap.ContainsKey(candidateAssociateType))
			{
				return extensionIsAssociateMap[candidateAssociateType];
			}
			else
			{
				var sessionLoader = fileSessionLoaderStore.GetSessionLoaderForFile(fileSessionPath, true);
				if (sessionLoader is null)
				{
					Log.Debug("MEF Composition for [{0}] Failed", fileSessionPath);
					return false;
				}
				var associateType = string.Empty;
				// The associate file type is the value of the first ExportMetadata attribute whose
				// name is the store's associate attribute name; without one the type stays empty
				// and the result is false.
				var fileLoaderMetadata = sessionLoader.GetType().GetAllAttributesOfType<ExportMetadataAttribute>().Where(attribute => attribute.Name.Equals(fileSessionLoaderStore.AssociateFileTypeAttributeName)).ToList();

				if (fileLoaderMetadata.Count > 0)
				{
					associateType = fileLoaderMetadata.First().Value.ToString();
				}

				// A path with no extension is never an associate; otherwise the extension must
				// equal the loader's declared associate type, ignoring case.
				var isAssociate = (!string.IsNullOrEmpty(candidateAssociateType) && associateType.Equals(candidateAssociateType, StringComparison.InvariantCultureIgnoreCase));

				// A false answer is cached just like a true one, but a null loader returns false
				// before this point, so that extension is tried again next time.
				extensionIsAssociateMap.Add(candidateAssociateType, isAssociate);
				return isAssociate;
			}
		}

		public KeyValuePair<SessionKey, string> LoadGuidForFile(string filePath)
		{
			return new KeyValuePair<SessionKey, string>(ComputeKey(filePath), filePath);
		}

		public IDictionary<SessionKey, string> LoadGuidsForFiles(IEnumerable<string> files, CancellationToken token, IProgress<SessionProcessingStatusUpdate> progress)
		{
			Dictionary<SessionKey, string> guids = new Dictionary<SessionKey, string>();
			// The input is listed once so the total for progress reports is known and the sequence
			// is not enumerated twice.
			var filesArray = files.ToList();
			int step = 0;
			foreach (var file in filesArray)
			{

				// Files that compute the same key overwrite each other, so the last such file
				// wins.
				guids[ComputeKey(file)] = file;
				progress.Report(new SessionProcessingStatusUpdate(SessionProcessingStatus.CalculatingSessionKeys, ++step, filesArray.Count));
				// Cancellation is checked after each file's key and report, so cancelling throws
				// OperationCanceledException and the partial dictionary is not returned; steps run
				// from 1 to the file count.
				token.ThrowIfCancellationRequested();
			}

			return guids;
		}

		public FileSessionSummary LoadSessionSummariesForFile(string path, bool detailsOnly)
		{
			return LoadSessionInformation(path, detailsOnly);
		}

		public IEnumerable<FileSessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> paths, bool detailsOnly, CancellationToken cancellationToken, IProgress<SessionProcessingStatusUpdate> progress)
		{
			var sessionSummaries = new List<FileSessionSummary>();
			
			var filesArray = paths.ToList();
			var step = 0;
			foreach (string file in filesArray)
			{
				
				// Unlike LoadGuidsForFiles, cancellation here is checked before each file and
				// returns the summaries gathered so far instead of throwing.
				if (cancellationToken.IsCancellationRequested)
				{
					return sessionSummaries;
				}

				var sessionSummary = LoadSessionInformation(file, detailsOnly);

				if (sessionSummary != null)
					sessionSummaries.Add(sessionSummary);

				// Files that yield no summary still advance the step, so an uncancelled run over a
				// non-empty list ends with a report of count out of count.
				progress.Report(new SessionProcessingStatusUpdate(SessionProcessingStatus.LoadingUnprocessedSessions, ++step, filesArray.Count));
			}
			return sessionSummaries;
		}
		

		public FileSessionSummary LoadSessionSummaryForFile(string path, bool detailsOnly)
		{
			// Each call gets its own loader from the store, not from the GetSessionLoader cache.
			var sessionLoader = fileSessionLoaderStore.GetSessionLoaderForFile(path, detailsOnly);

			if (sessionLoader is null)
			{
				Log.Debug("MEF Composition for [{0}] Failed", path);
				return null;
			}

			FileSessionSummary sessionSummary = null;
			try
			{
				bool prepareFile;
				if (detailsOnly)
				{
					try
					{
						// An AccessViolationException during details-only preparation is treated
						// as a corrupt file; the finally block still closes the loader before null
						// is returned.
						prepareFile = sessionLoader.PrepareFileForLoadingSessionInformationAndConfiguration(path, true);
					}
					catch (AccessViolationException)
					{
						Log.Warn("Corrupt session file '" + path + "'");
						return null;
					}
				}
				else
				{
					// Full-data preparation uses a loader that is left open after this method and
					// is referenced from the returned summary.
					prepareFile = sessionLoader.PrepareFileForRetrievingData(path);
				}
				if (!prepareFile)
				{
					return null;
				}

				ISessionInformation sessionInformation;
				// A failed information load is swallowed by TryLoadInformation and gives a null
				// summary.
				if (!TryLoadInformation(sessionLoader, out sessionInformation))
				{
					return null;
				}

				sessionSummary = ConvertToSessionSummary(path, sessionLoader, sessionInformation);
			}
			catch (Exception ex)
			{
				// Any other failure is logged and leaves the summary null, which is what the
				// caller receives.
				Log.Error("Failed to load session " + path + ". \n" + ex.Message);
			}
			finally
			{
				// Only details-only loaders are closed here; full-data loaders stay open for the
				// summary that holds them.
				if (detailsOnly)
				{
					sessionLoader.CloseSession();
				}
			}

			return sessionSummary;
		}

		public void UnloadSession(string fileSessionPath)
		{
			// Unloading goes through the store and leaves the GetSessionLoader cache untouched.
			fileSessionLoaderStore.UnloadAndRemove(fileSessionPath);
		}

		public void ClearSessionLoaders()
		{

			// Handlers are detached before each loader is closed, so events raised while closing
			// no longer reach this object's subscribers.
			foreach (var fileSessionLoader in fileSessionLoaders)
			{
				fileSessionLoader.Value.OnFileSessionConfigurationAvailableEvent -= loader_OnFileSessionConfigurationAvailableEvent;
				fileSessionLoader.Value.OnFileSessionConfigurationLoadedEvent -= loader_OnFileSessionConfigurationLoadedEvent;
				fileSessionLoader.Value.OnFileSessionFileLoadedEvent -= loader_OnFileSessionFileLoadedEvent;
				fileSessionLoader.Value.CloseSession();
			}

			fileSessionLoaders.Clear();
		}

		public IEnumerable<string> GetDependentFileExtensions()
		{
			return fileSessionLoaderStore.GetDependentFileExtensions();
		}


		private FileSessionSummary ConvertToSessionSummary(string file, ISessionLoader loader, ISessionInformation sessionInformation)
		{
			// The associate flag follows the same attribute rule as IsAssociateSession but is
			// computed afresh here and not cached.
			var sessionKey = ComputeKey(file);
			Log.Debug("FileSessionLoader.ConvertToSessionSummary: {0}", file);
			var candidateAssociateType = pathAdapter.GetExtension(file);
			var associateType = string.Empty; 
			var fileLoaderMetadata = loader.GetType().GetAllAttributesOfType<ExportMetadataAttribute>().Where(attribute => attribute.Name.Equals(fileSessionLoaderStore.AssociateFileTypeAttributeName)).ToList();

            if (fileLoaderMetadata.Count > 0)
			{
				associateType = fileLoaderMetadata.First().Value.ToString();
			}

			var isAssociate = (!string.IsNullOrEmpty(candidateAssociateType) && associateType.Equals(candidateAssociateType, StringComparison.InvariantCultureIgnoreCase));

			// Summaries leave here marked Indexed, carrying the loader they were read with and the
			// owner id taken from the session information.
			var sessionSummary = new FileSessionSummary(sessionKey, file, sessionInformation)
			{
				SessionLoader = loader,
				IsAssociate = isAssociate,
				OwnerId = sessionInformation.OwnerId,
				State = SessionState.Indexed
			};
			return sessionSummary;
		}

		private void Dispose(bool disposing)
		{
			// The flag makes every Dispose call after the first do nothing.
			if (disposed)
				return;

			disposed = true;

			if (disposing)
			{
				ClearSessionLoaders();
			}
		}

		private void loader_OnFileSessionConfigurationAvailableEvent(object sender, FileSessionConfigurationAvailableEventArgs e)
		{
			// Each loader event is re-raised with this object as sender, so subscribers listen
			// here rather than on each loader.
			OnFileSessionConfigurationAvailableEvent.SafeInvoke(this, e);
		}

		private void loader_OnFileSessionConfigurationLoadedEvent(object sender, FileSessionConfigurationLoadedEventArgs e)
		{
			OnFileSessionConfigurationLoadedEvent.SafeInvoke(this, e);
		}

		private void loader_OnFileSessionFileLoadedEvent(object sender, FileSessionFileLoadedEventArgs e)
		{
			OnFileSessionFileLoadedEvent.SafeInvoke(this, e);
		}

		private FileSessionSummary LoadSessionInformation(string file, bool detailsOnly)
		{
			return LoadSessionSummaryForFile(file, detailsOnly);
		}

		/// <summary>
		/// Any exception becomes a false result with null information; the identifier log runs
		/// inside the try, so a null result from the loader also ends as false.
		/// </summary>
		private static bool TryLoadInformation(ISessionLoader sessionLoader, out ISessionInformation sessionInformation)
		{
            try
            {
                sessionInformation = sessionLoader.LoadSessionInformation();
                Log.Debug("FileSessionLoader.TryLoadInformation: {0}", sessionInformation.Identifier);
                return true;
            }
            catch (Exception)
            {
                sessionInformation = null;
                return false;
            }
            
		}

	}
}
