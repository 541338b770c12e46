/*
 * Keeps the database index of file-based sessions in step with the files on disk. The constructor
 * gets the session manager repository and the data-access objects for one connection. It also
 * starts two background processors: one runs queued directories through DirectoryProcessing, the
 * other runs queued file paths through FileProcessing. ProcessNewDirectory and ProcessNewFile
 * first write entries directly, then queue the same path so the background pass can index, through
 * the session manager repository, whatever is still missing. RemoveSessionFile and
 * StopDirectoryProcessing take paths off the queues and delete the matching sessions, and Dispose
 * stops both processors and the file loader.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Common.Threading;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Exceptions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Query;
using PRIDETIX.SqlRace.Domain.Repositories.Items;
using PRIDETIX.SqlRace.Domain.Repositories.Laps;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Domain.SessionProcessing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain.Repositories.FileSessions
{
    internal sealed class FileSessionManagerRepository : IFileSessionManagerRepository
    {
        private readonly ConnectionContextBase connectionContext;
        private readonly IDirectoryAdapter directoryAdapter;
        private readonly IAsyncActionProcessor<PathToIndexInfo> directoryProcessor;
        private readonly IAsyncActionProcessor<string> fileProcessor;
        private readonly IFileSessionLoader fileSessionLoader;
        private readonly ILapDal lapDal;
        private readonly IPathAdapter pathAdapter;
        private readonly IQueryManagerController queryManagerController;
        private readonly ISessionDal sessionDal;
        private readonly IItemsDal<SessionDataItem> sessionItemsDal;
        private readonly ISessionManagerRepository sessionManagerRepository;
        /// <summary>
        /// Set by the first Dispose call so that later calls do nothing.
        /// </summary>
        private bool disposed;

        public FileSessionManagerRepository(ConnectionContextBase connectionContext,
            IFileSessionLoader fileSessionLoader,
            IAsyncActionProcessor<PathToIndexInfo> directoryProcessor,
            IAsyncActionProcessor<string> fileProcessor,
            IDirectoryAdapter directoryAdapter,
            IPathAdapter pathAdapter,
            IQueryManagerController queryManagerController,
            ISessionManagerRepositoryCache sessionManagerRepositoryCache)
        {
            this.connectionContext = connectionContext;
            this.queryManagerController = queryManagerController;
            // The session manager repository is fetched from a cache by connection string, and
            // this class never disposes it.
            sessionManagerRepository = sessionManagerRepositoryCache.GetSessionManagerRepository(connectionContext.ConnectionString);
            sessionDal = DataAccessFactory.GetInstance<ISessionDal>(connectionContext);
            lapDal = DataAccessFactory.GetInstance<ILapDal>(connectionContext);
            sessionItemsDal = DataAccessFactory.GetInstance<IItemsDal<SessionDataItem>>(connectionContext);
            this.directoryAdapter = directoryAdapter;
            this.pathAdapter = pathAdapter;
            this.directoryProcessor = directoryProcessor;
            this.fileProcessor = fileProcessor;
            this.fileSessionLoader = fileSessionLoader;
            // Processing starts here, so anything the public methods queue later is picked up
            // without a further start call. Both callbacks run on the thread pool scheduler.
            this.directoryProcessor.Run(DirectoryProcessing, TaskScheduler.Default);
            this.fileProcessor.Run(FileProcessing, TaskScheduler.Default);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The directory is first indexed by the awaited task. It is then queued with a new token
        /// source so that DirectoryProcessing runs a second pass through the session manager
        /// repository.
        /// </summary>
        public async Task ProcessNewDirectory(string directoryPath, bool searchSubDirectories, bool processAssociated)
        {
            await AddFileSessionEntriesAsync(directoryPath, searchSubDirectories, processAssociated);
            directoryProcessor.Add(new PathToIndexInfo(directoryPath, searchSubDirectories, processAssociated), new CancellationTokenSource());
        }

        /// <summary>
        /// A path whose extension is not in the loader's full extension list, compared
        /// case-insensitively, is ignored without error. An accepted file is indexed at once, then
        /// queued so that FileProcessing can index it through the session manager repository if its
        /// key is still unknown there.
        /// </summary>
        public void ProcessNewFile(string filePath)
        {
            string ext = pathAdapter.GetExtension(filePath);
            if (!fileSessionLoader.GetAllAvailableExtensions().Any(s => string.Equals(s, ext, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            AddFileSessionEntry(filePath);
            fileProcessor.Add(filePath);
        }
        
        /// <summary>
        /// Looks up the sessions recorded for exactly this file path. For each match, the path is
        /// taken off the file queue, the file session is removed, and the session manager
        /// repository is told of the deletion with a summary that carries only key, path, end time
        /// and identifier. With no match, nothing is dequeued or removed.
        /// </summary>
        public void RemoveSessionFile(string filePath)
        {
            using (
                var queryManager =
                    QueryManager.CreateQueryManager(connectionContext.ConnectionString))
            {
                queryManager.Filter = new FilesFilter(new List<string> { filePath });
                queryManager.ExecuteQuery()
                    .Where(queryManager.Filter.IsMatch)
                    .ForEach(x =>
                    {
                        var summary = GetFileSessionSummaryFromSessionSummary(x);
                        fileProcessor.Remove(y => y == filePath);
                        sessionDal.RemoveFileSession(filePath);
                        sessionManagerRepository.OnSessionFileDeleted(summary);
                    });
            }
        }

        /// <summary>
        /// Dequeues pending directory passes whose path equals the folder string exactly, which is
        /// an ordinal, case-sensitive comparison. It then deletes the indexed sessions under that
        /// folder, and under its sub-folders when asked.
        /// </summary>
        public void StopDirectoryProcessing(string folder, bool removeSessionsInSubFolders)
        {
            directoryProcessor.Remove(x => x.Path == folder);
            RemoveIndexedFiles(folder, removeSessionsInSubFolders);
        }

        /// <summary>
        /// Runs on the thread pool, with no cancellation and a progress sink that nothing reads.
        /// </summary>
        private Task AddFileSessionEntriesAsync(string directoryPath, bool searchSubDirectories, bool processAssociated)
        {
            return Task.Run(() =>
            {
                var searchPattern = searchSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

                // With processAssociated set, associated file types are searched too; otherwise
                // only the GetAvailableExtensions list is used.
                var extensions = processAssociated
                    ? fileSessionLoader.GetAllAvailableExtensions()
                    : fileSessionLoader.GetAvailableExtensions();

                IEnumerable<FileInfo> currentFilesInFolder = directoryAdapter.EnumerateFilesByExtension(directoryPath, searchPattern, extensions.ToArray());
                
                IDictionary<SessionKey, string> currentFiles = fileSessionLoader.LoadGuidsForFiles(currentFilesInFolder.Select(x => x.FullName), CancellationToken.None, new Progress<SessionProcessingStatusUpdate>());

                // A folder with no readable session files returns early here, so database sessions
                // for a folder that has lost all its files are not removed by this pass.
                if (!currentFiles.Any())
                {
                    return;
                }

                var allSessionsForDirectory = sessionManagerRepository.FindAllSessionsInDirectory(directoryPath, SearchOptions.None);

                if (allSessionsForDirectory.Any())
                {
                    // Sessions the database still lists for this directory, but whose key no
                    // longer appears on disk, are deleted before new ones are added.
                    DeleteSessionsFromCacheThatDoNotExistOnDisk(currentFiles.Keys, allSessionsForDirectory);
                }

                var keyHash = new HashSet<SessionKey>(currentFiles.Keys);
                var oldGuids = new HashSet<SessionKey>(allSessionsForDirectory.Select(x => x.Key));

                // The symmetric difference, followed by the filter on disk entries, leaves the
                // keys that are on disk but not in the database. Example: disk {A, B} and database
                // {B, C} give the difference {A, C}; only A has a file, so only A is loaded.
                keyHash.SymmetricExceptWith(oldGuids);

                var sessionsToAdd = currentFiles.Where(k => keyHash.Contains(k.Key)).ToList();

                foreach (var file in sessionsToAdd)
                {
                    // A file whose summary comes back null is skipped, and the remaining files are
                    // still added.
                    var sessionSummary = fileSessionLoader.LoadSessionSummariesForFile(file.Value, true);
                    if (sessionSummary == null)
                    {
                        continue;
                    }

                    AddToRepository(sessionSummary, fileSessionLoader.GetEpochForSessionFile(file.Value));
                }
            });
        }

        /// <summary>
        /// Any failure while loading or storing the file is logged with the path and the
        /// comma-joined extension list, and is not rethrown, so ProcessNewFile still queues the
        /// file.
        /// </summary>
        private void AddFileSessionEntry(string filePath)
        {
            try
            {
                var sessionSummary = fileSessionLoader.LoadSessionSummaryForFile(filePath, true);
                AddToRepository(sessionSummary, fileSessionLoader.GetEpochForSessionFile(filePath));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "File path is " + filePath + ", available extensions are " + fileSessionLoader.GetAllAvailableExtensions()?.Aggregate((a, b) => a + "," + b));
            }
        }

        /// <summary>
        /// The session id returned by AddFileSession is set on the summary before the update. Laps
        /// and items are stamped with that id before they are stored.
        /// </summary>
        private void AddToRepository(FileSessionSummary sessionSummary, DateTime? epoch)
        {
            sessionSummary.SessionId = sessionDal.AddFileSession(sessionSummary.Key, sessionSummary.FileSessionPath, epoch);

            sessionDal.UpdateFileSession(sessionSummary, sessionSummary.OwnerId);

            sessionSummary.Laps.ForEach(s => s.SessionId = sessionSummary.SessionId);
            lapDal.Add(sessionSummary.Laps);

            sessionSummary.Items.ForEach(s => s.SessionId = sessionSummary.SessionId);
            sessionItemsDal.Add(sessionSummary.Items);
        }

        /// <summary>
        /// Removes each stored session whose key is not among the keys read from disk. The list is
        /// built before the first Remove call.
        /// </summary>
        private void DeleteSessionsFromCacheThatDoNotExistOnDisk(IEnumerable<SessionKey> currentFiles, IEnumerable<SessionSummary> existingSessionsInDb)
        {
            HashSet<SessionKey> currentFilePathsSet = new HashSet<SessionKey>(currentFiles);

            foreach (var session in existingSessionsInDb.Where(x => !currentFilePathsSet.Contains(x.Key)).ToList())
            {
                sessionDal.Remove(session.Key);
            }
        }

        /// <summary>
        /// Background callback for queued directories. It reads keys for the matching files using
        /// the processor's cancellation token and stops when none are found. Unlike the direct
        /// pass, it deletes nothing before handing on to IndexFiles.
        /// </summary>
        private void DirectoryProcessing(PathToIndexInfo pathToIndexInfo, CancellationToken cancellationToken)
        {
            var searchPattern = (pathToIndexInfo.ProcessSubFolders) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var extensions = pathToIndexInfo.ProcessAssociated ? fileSessionLoader.GetAllAvailableExtensions() : fileSessionLoader.GetAvailableExtensions();

            var fileSessionsOnDisk = fileSessionLoader.LoadGuidsForFiles(directoryAdapter.EnumerateFilesByExtension(pathToIndexInfo.Path, searchPattern, extensions.ToArray()).Select(x => x.FullName), cancellationToken, new Progress<SessionProcessingStatusUpdate>());
            if (!fileSessionsOnDisk.Any())
            {
                return;
            }

            var fileSessionsInDb = sessionManagerRepository.FindAllSessionsInDirectory(pathToIndexInfo.Path, SearchOptions.None);

            IndexFiles(pathToIndexInfo, cancellationToken, fileSessionsOnDisk, fileSessionsInDb);
        }

        /// <summary>
        /// The flag is set before anything is disposed, so a second call returns at once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (disposing)
            {
                directoryProcessor.Dispose();
                fileProcessor.Dispose();
                fileSessionLoader.Dispose();
            }
        }

        /// <summary>
        /// Background callback for queued files. LoadGuidForFile yields a key-to-path pair. If the
        /// session manager repository already has a summary for the key, the file is skipped;
        /// otherwise it is indexed with associated files included.
        /// </summary>
        private void FileProcessing(string filePath, CancellationToken cancellationToken)
        {
            var sessionGuid = fileSessionLoader.LoadGuidForFile(filePath);
            if (sessionManagerRepository.FindSummaryBy(sessionGuid.Key) != null)
            {
                return;
            }
            ProcessFile(sessionGuid.Value, cancellationToken);
        }

        /// <summary>
        /// Only key, file path, end time and identifier carry over into the new summary.
        /// </summary>
        private static FileSessionSummary GetFileSessionSummaryFromSessionSummary(SessionSummary sessionSummary)
        {
            var sessionInformation = new SessionInformation
            {
                EndTime = sessionSummary.EndTime,
                Identifier = sessionSummary.Identifier
            };
            return new FileSessionSummary(sessionSummary.Key, sessionSummary.FileSessionPath, sessionInformation);
        }

        private void IndexFiles(PathToIndexInfo pathToIndexInfo, CancellationToken cancellationToken, IDictionary<SessionKey, string> fileSessionsToIndex, IEnumerable<SessionSummary> allExistingSessions)
        {
            var keyHash = new HashSet<SessionKey>(fileSessionsToIndex.Keys);

            // Remove sessions in memory which are on Disk as well for File Sessions
            // No need to check with live sessions as SessionKey's are Guids
            var oldGuids = new HashSet<SessionKey>(allExistingSessions.Where(x => x.State != SessionState.Created).Select(x => x.Key));

            // Sessions still in the Created state are left out of the known set, so their files
            // are loaded again. Example: disk {A, B}, with A in the database as Created and B in
            // any other state, gives a known set of {B}, so only A's file is passed on.
            keyHash.SymmetricExceptWith(oldGuids);

            var filesToLoad = fileSessionsToIndex.Where(s => keyHash.Contains(s.Key))
                .Select(s => s.Value).ToList();

            if (filesToLoad.Count > 0)
            {
                ProcessFiles(filesToLoad, pathToIndexInfo.ProcessAssociated, cancellationToken);
            }
        }

        private void ProcessFile(string path, CancellationToken cancellationToken)
        {
            ProcessFiles(new[] { path }, true, cancellationToken);
        }

        /// <summary>
        /// Indexing is left to the session manager repository, which receives the whole batch
        /// together with the associated-files flag.
        /// </summary>
        private void ProcessFiles(IEnumerable<string> paths, bool processAssociated, CancellationToken cancellationToken)
        {
            sessionManagerRepository.IndexNewFileSessions(paths, processAssociated, cancellationToken);
        }

        /// <summary>
        /// The AND composite holds only the folder filter, so the query returns the sessions under
        /// the folder, and under its sub-folders when asked. Each one is removed by key.
        /// </summary>
        private void RemoveIndexedFiles(string folder, bool removeSessionsInSubFolders)
        {
            var folderFilter = new FolderFilter(folder, removeSessionsInSubFolders);
            var allMatchingFilter = new CompositeFilter(CombineType.AND);
            allMatchingFilter.Add(folderFilter);
            var result = queryManagerController.Query(connectionContext.ConnectionString, allMatchingFilter);
            foreach (var summary in result)
            {
                sessionDal.Remove(summary.Key);
            }
        }
    }
}
