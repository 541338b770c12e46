using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Platform.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="IFileSessionWatcherService"/> over the settings: each indexed folder is an instance of the
    /// SessionBrowser/IndexedFolders/IndexedFolder setting (its path, name and whether associates are read); a file
    /// system watcher a folder announces changes of its session files. As <see cref="IFileSessionService"/> it announces the
    /// sessions of a deleted session file of an indexed folder; indexing and configuration processing belong to the ATLAS
    /// session file (.ssn) loader, which is not in the tree, so those events are not raised.
    /// </summary>
    public sealed class FileSessionWatcherService : IFileSessionWatcherService, IFileSessionService, IDisposable
    {
        private const string Category = "SessionBrowser";
        private const string SubCategory = "IndexedFolders";
        private const string MultiInstanceName = "IndexedFolder";
        private const string PathKey = "Path";
        private const string NameKey = "Name";
        private const string ProcessAssociatesKey = "ProcessAssociates";

        private readonly IConfigurationService configurationService;
        private readonly object folderLock = new object();
        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
        private List<FolderDataSource> folders = new List<FolderDataSource>();

        public FileSessionWatcherService(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        public IReadOnlyCollection<IFolderDataSource> FolderConnections
        {
            get
            {
                lock (folderLock)
                {
                    // A copy, so callers enumerate outside the lock while Refresh may swap the
                    // list.
                    return folders.ToList();
                }
            }
        }

        public event EventHandler FolderAdded;

        public event EventHandler FolderRemoved;

        public event EventHandler FolderUpdated;

        public event EventHandler<FileSessionEventArgs> FileSessionIndexed;

        public event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingStep;

        public event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingError;

        public event EventHandler<FileSessionEventArgs> FileSessionDeleted;

        public void Refresh()
        {
            var read = new List<FolderDataSource>();
            // Settings are read outside the lock. An instance without a Path is skipped; Name may
            // stay null; a missing or unparsable ProcessAssociates reads as false.
            if (configurationService.TryGetMultiInstanceSettings(Category, SubCategory, MultiInstanceName, out var instanceNames))
            {
                foreach (var instanceName in instanceNames)
                {
                    if (configurationService.TryGetInstanceSettings(Category, SubCategory, MultiInstanceName, instanceName, out var settings)
                        && settings.TryGetValue(PathKey, out var path))
                    {
                        settings.TryGetValue(NameKey, out var name);
                        settings.TryGetValue(ProcessAssociatesKey, out var processAssociates);
                        read.Add(new FolderDataSource(path, name, bool.TryParse(processAssociates, out var process) && process));
                    }
                }
            }

            lock (folderLock)
            {
                // The list is replaced whole, never changed in place, so copies already handed out
                // stay consistent; the watchers are rebuilt under the same lock.
                folders = read;
                Watch(read.Select(f => f.FolderPath));
            }
        }

        /// <summary>
        /// A folder already indexed (by path) is not indexed twice.
        /// </summary>
        public void WatchFolder(string folderPath, string name, bool processAssociates)
        {
            // Path match ignores case, so "C:\Data" and "c:\data" count as one folder and nothing
            // is written or raised.
            if (FindInstance(folderPath) != null)
            {
                return;
            }

            var folder = new FolderDataSource(folderPath, name, processAssociates);
            // Each folder gets its own new instance name; only the Path value identifies it later.
            var instanceName = Guid.NewGuid().ToString();
            // Path and name are written as the FolderDataSource gives them, not as passed in.
            configurationService.WriteInstanceValue(Category, SubCategory, MultiInstanceName, instanceName, PathKey, folder.FolderPath);
            configurationService.WriteInstanceValue(Category, SubCategory, MultiInstanceName, instanceName, NameKey, folder.FriendlyName);
            configurationService.WriteInstanceValue(Category, SubCategory, MultiInstanceName, instanceName, ProcessAssociatesKey,
                processAssociates.ToString(), true);
            // Refresh reads the settings back, so the new folder has its watcher before
            // FolderAdded is raised.
            Refresh();
            FolderAdded?.Invoke(this, EventArgs.Empty);
        }

        public void RenameFolder(IFolderDataSource folderDataSource, string name)
        {
            // The data source key is compared with the stored Path; an unknown folder changes
            // nothing and raises no event.
            var instanceName = FindInstance(folderDataSource.GetDataSourceKey());
            if (instanceName == null)
            {
                return;
            }

            configurationService.WriteInstanceValue(Category, SubCategory, MultiInstanceName, instanceName, NameKey, name, true);
            Refresh();
            FolderUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void UnwatchFolder(IFolderDataSource folderDataSource)
        {
            var instanceName = FindInstance(folderDataSource.GetDataSourceKey());
            if (instanceName == null)
            {
                return;
            }

            configurationService.RemoveInstance(Category, SubCategory, MultiInstanceName, instanceName);
            // Saved before Refresh, so the re-read no longer sees the removed instance.
            configurationService.SaveChanges();
            Refresh();
            FolderRemoved?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            lock (folderLock)
            {
                // Watching nothing disposes every watcher; the folder list itself is kept.
                Watch(Enumerable.Empty<string>());
            }
        }

        /// <summary>
        /// The setting instance of the folder (by path, case ignored); null when it is not indexed.
        /// </summary>
        private string FindInstance(string folderPath)
        {
            if (!configurationService.TryGetMultiInstanceSettings(Category, SubCategory, MultiInstanceName, out var instanceNames))
            {
                return null;
            }

            return instanceNames.FirstOrDefault(instanceName =>
                configurationService.TryGetInstanceSettings(Category, SubCategory, MultiInstanceName, instanceName, out var settings)
                && settings.TryGetValue(PathKey, out var path)
                && string.Equals(path, folderPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Replaces the watchers with one a folder that is there.
        /// </summary>
        private void Watch(IEnumerable<string> folderPaths)
        {
            // All watchers are disposed and rebuilt on every call, even for folders that did not
            // change.
            foreach (var watcher in watchers)
            {
                watcher.Dispose();
            }

            watchers.Clear();
            // A folder missing at this moment gets no watcher and stays unwatched until the next
            // Refresh.
            foreach (var folderPath in folderPaths.Where(Directory.Exists))
            {
                var watcher = new FileSystemWatcher(folderPath, FolderDataSource.SessionFilePattern) { IncludeSubdirectories = true };
                watcher.Created += HandleFileChanged;
                watcher.Deleted += HandleFileChanged;
                watcher.Renamed += HandleFileChanged;
                watcher.EnableRaisingEvents = true;
                watchers.Add(watcher);
            }
        }

        /// <summary>
        /// Runs on a watcher's thread, not the caller's.
        /// </summary>
        private void HandleFileChanged(object sender, FileSystemEventArgs e)
        {
            // A rename counts as a deletion of the old path; the new name is not announced as a
            // session file.
            if (e.ChangeType == WatcherChangeTypes.Deleted || e is RenamedEventArgs)
            {
                var filePath = e is RenamedEventArgs renamed ? renamed.OldFullPath : e.FullPath;
                // Keys are gathered into a list before any handler runs, over a locked copy of the
                // folders.
                foreach (var sessionKey in FolderConnections.OfType<FolderDataSource>().SelectMany(f => f.SessionKeysOf(filePath)).ToList())
                {
                    FileSessionDeleted?.Invoke(this, new FileSessionEventArgs(sessionKey, filePath));
                }
            }

            // Raised for every created, deleted or renamed file, one event per change.
            FolderUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
