/*
 * Keeps an in-memory catalogue of raw files found under the configured folders, grouped by file
 * extension and merged by content hash. Folder watchers keep the catalogue current, and every
 * change is published as a collection-changed signal on the signal bus. Construction, and any
 * configuration save that changes the valid folders, runs Initialise. Initialise starts a
 * BackgroundWorker whose LoadFiles scans each folder recursively for every extension the persisted
 * infos use and creates watchers. FileLoadingCompleted then swaps in the new maps and announces
 * that the old entries were removed and the new ones added. Watcher events are queued onto the
 * task pool and routed through AddRawFileData and RemoveRawFileData, so one entry holds every path
 * whose contents hash identically, and the maps are shared between the worker, task-pool callbacks
 * and readers.
 */
using CDSimClient.Interop.Pcu;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.PCUDash.Extensions;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.Models;
using ZenteRix.Plugins.PCUDash.Properties;
using ZenteRix.Plugins.PCUDash.Signals;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Security.Cryptography;
using System.Text;


namespace ZenteRix.Plugins.PCUDash.Services
{
    internal sealed class PcuDashDataService : IPcuDashDataService
    {
        #region Fields

        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IAtlasFileWatcherFactory fileWatcherFactory;
        private readonly ILogger logger;
        private readonly IPcuDashConfigurationService pcuDashConfigurationService;
        private readonly IPcuDashInfoPersistenceService persistenceService;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly ISignalBus signalBus;

        /// <summary>
        /// The worker for the current load run. Initialise replaces it, and LoadFiles compares its
        /// sender with this field to tell whether its own run has been superseded.
        /// </summary>
        internal BackgroundWorker BackgroundWorker;

        /// <summary>
        /// Extension as returned by Path.GetExtension → content hash → entry. During a reload
        /// FileLoadingCompleted replaces this map as a whole instead of changing it in place.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, RawFileData>> rawFileDataDictionaries = new ConcurrentDictionary<string, ConcurrentDictionary<string, RawFileData>>();
        /// <summary>
        /// Extension → watched folder → watcher handle, as built by LoadFiles. RefreshRawFiles
        /// disposes and clears all of them before it reloads.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, IDisposable>> rawFileWatcherDictionaries = new ConcurrentDictionary<string, ConcurrentDictionary<string, IDisposable>>();
        /// <summary>
        /// The valid folders used by the most recent Initialise. RefreshRawFiles compares a fresh
        /// list against it to decide whether to reload.
        /// </summary>
        private string[] rawFilesLocations;

        #endregion


        #region Constructor

        public PcuDashDataService(IAtlasFileWatcherFactory fileWatcherFactory,
                                        IFileSystemProvider fileSystemProvider,
                                        ISchedulerProvider schedulerProvider,
                                        IPcuDashConfigurationService pcuDashConfigurationService,
                                        IConfigurationService configurationService,
                                        ILogger logger,
                                        ISignalBus signalBus,
                                        IPcuDashInfoPersistenceService persistenceService)
        {
            this.fileWatcherFactory = fileWatcherFactory;
            this.fileSystemProvider = fileSystemProvider;
            this.schedulerProvider = schedulerProvider;
            this.pcuDashConfigurationService = pcuDashConfigurationService;
            this.logger = logger;
            this.signalBus = signalBus;
            this.persistenceService = persistenceService;
            
            // configurationService is used only for this subscription. Every save goes through
            // RefreshRawFiles, which reloads only when the valid folder list differs.
            configurationService.ConfigurationSaved += OnConfigurationUpdated;
            // Starts the first scan in the background, so when the constructor returns the
            // catalogue may still be empty, and IsBusy is true if any folder is valid.
            Initialise();
        }

        #endregion


        #region Public properties

        /// <summary>
        /// Set true when a load run starts and cleared by FileLoadingCompleted, whether the run
        /// succeeded, failed or was cancelled. It is set false at once when no configured folder
        /// exists.
        /// </summary>
        public bool IsBusy { get; private set; }

        #endregion


        #region Public methods

        /// <summary>
        /// Resolves the display name to its persisted info and returns the entries for that info's
        /// extension, sorted by DisplayName, in a new list. An extension with no loaded map, for
        /// example before the first load completes, yields an empty list.
        /// </summary>
        public IList<RawFileData> GetRawFileCollectionByDisplayName(string displayName)
        {
            PcuDashInfo info = persistenceService.Get(displayName);

            List<RawFileData> result = new List<RawFileData>();
            if (this.rawFileDataDictionaries.TryGetValue(info.RawFileExtension, out ConcurrentDictionary<string, RawFileData> dictionary))
            {
                result = dictionary.Values.OrderBy(d => d.DisplayName).ToList();
            }

            return result;
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Merges the file into the map by content. A hash that matches an existing entry adds this
        /// path to that entry (Replaced when notifying); otherwise a new entry is created (Added
        /// when notifying). Example: a.x and its copy b.x give one entry with two paths. Returns
        /// the entry, or null after logging when the file cannot be read or hashed, so callers
        /// check for null.
        /// </summary>
        private RawFileData AddRawFileData(ConcurrentDictionary<string, RawFileData> rawFileDataDictionary, string filePath, bool notify)
        {
            try
            {
                // Waits through the provider, with 180 as its limit, before hashing. This runs on
                // the worker or a task-pool thread, not on the watcher callback.
                this.fileSystemProvider.WaitUntilFileIsReadable(filePath, 180);
                string md5Hash = GetMD5Hash(filePath);
                if (rawFileDataDictionary.TryGetValue(md5Hash, out RawFileData data))
                {
                    data.AddPath(filePath);
                    if (notify)
                    {
                        this.RaiseRawFilesReplacedEvent(data);
                    }
                }
                else
                {
                    data = new RawFileData(filePath, md5Hash);
                    rawFileDataDictionary.TryAdd(md5Hash, data);
                    if (notify)
                    {
                        this.RaiseRawFilesAddedEvent(data);
                    }
                }
                return data;
            }
            catch (IOException exception)
            {
                // IO failures are logged as warnings and anything else as errors. Both fall
                // through to return null.
                this.logger.Warning("PCU Unable to process " + filePath + " " + exception.Message);
            }
            catch (Exception exception)
            {
                this.logger.Error("PCU Unknown error when processing " + filePath, exception);
            }
            return null;
        }

        private void FileLoadingCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only a run that finished without cancellation or error and produced a result
            // replaces the catalogue. Listeners first get Removed for every old entry, then the
            // map is swapped, then Added for every new entry, one signal per extension.
            if (!e.Cancelled && e.Error == null && e.Result != null)
            {
                foreach (ConcurrentDictionary<string, RawFileData> dictionary in this.rawFileDataDictionaries.Values)
                {
                    this.RaiseRawFilesRemovedEvent(dictionary.Values.ToArray());
                }
                // The swap is a single reference assignment, so task-pool handlers that run after
                // it see the new maps.
                this.rawFileDataDictionaries = (ConcurrentDictionary<string, ConcurrentDictionary<string, RawFileData>>)e.Result;
                // Counts entries, meaning distinct file contents, not paths.
                int count = this.rawFileDataDictionaries.Values.SelectMany(d => d.Values).Count();
                this.logger.Information("PCUDash Service: Processed {0} raw files", count);
                foreach (ConcurrentDictionary<string, RawFileData> dictionary in this.rawFileDataDictionaries.Values)
                {
                    this.RaiseRawFilesAddedEvent(dictionary.Values.ToArray());
                }

            }
            else if (e.Error != null)
            {
                this.logger.Error("PCUDash Service: Loading raw files failed", e.Error);
            }
            this.IsBusy = false;
        }

        /// <summary>
        /// Returns the MD5 digest of the whole file's contents, decoded as text with
        /// Encoding.Default. The string serves only as a dictionary key, so identical files map to
        /// the same entry whatever their name or folder. The file is opened directly with
        /// File.OpenRead, not through the file system provider.
        /// </summary>
        private static string GetMD5Hash(string path)
        {
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream fileStream = File.OpenRead(path))
                {
                    return Encoding.Default.GetString(md5.ComputeHash(fileStream));
                }
            }
        }

        private string[] GetValidRawFilesLocations()
        {
            // Splits on ';' without trimming, keeping order and duplicates. E.g. "D:\a;D:\gone"
            // with only D:\a present gives ["D:\a"], and D:\gone is logged and reported on the
            // bus.
            List<string> result = this.pcuDashConfigurationService.GetRawFilesPath().Split(';').ToList();
            // Iterates over a copy because the loop removes items from result, which would
            // invalidate an enumerator over result itself.
            foreach (string folder in result.ToList())
            {
                if (!this.fileSystemProvider.FolderExists(folder))
                {
                    string message = string.Format(Resources.InitialiseRawFileInvalidPath, folder);
                    this.LogError(message);
                    result.Remove(folder);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Sends the same text to the log as an error and to the signal bus as an error message.
        /// </summary>
        private void LogError(string message)
        {
            this.logger.Error(message);
            this.signalBus.SendErrorMessage(message);
        }

        private void HandleRawFileFolderContentChanged(object sender, FileSystemEventArgs e)
        {
            // Only schedules the work and returns at once, so hashing never runs on the watcher
            // callback. Events can therefore be handled concurrently on the task pool. The path's
            // extension selects the map.
            Scheduler.Schedule(this.schedulerProvider.TaskPool, () =>
            {
                switch (e.ChangeType)
                {
                    case WatcherChangeTypes.Created:
                        string fileType = Path.GetExtension(e.FullPath);
                        // A created file whose extension has no map is not stored, but the message
                        // below is logged either way.
                        if (this.rawFileDataDictionaries.TryGetValue(fileType, out ConcurrentDictionary<string, RawFileData> data))
                        {
                            this.AddRawFileData(data, e.FullPath, true);
                        }
                        this.logger.Warning("PCUDash Service: New file has been added. ({0})", e.FullPath);
                        break;
                    case WatcherChangeTypes.Deleted:
                        this.ProcessFileDeleted(e.FullPath, Path.GetExtension(e.FullPath));
                        break;
                    case WatcherChangeTypes.Changed:
                        this.ProcessFileChanged(e.FullPath, Path.GetExtension(e.FullPath));
                        break;
                    case WatcherChangeTypes.Renamed:
                        this.ProcessFileRenamed(e.FullPath, Path.GetExtension(e.FullPath));
                        break;
                    case WatcherChangeTypes.All:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException($"Watcher type not implemented: {e.ChangeType.GetType()}");
                }
            });
        }

        /// <summary>
        /// Only the new path is hashed, without notifying, and the single signal is chosen
        /// afterwards. Example: entry {a.x, b.x}, b.x renamed to c.x. Then c.x joins the entry, b.x
        /// is missing on disk and is removed, and one Replaced is sent. With no vanished path the
        /// rename counts as an arrival: Added if the entry has only this path, Replaced if the path
        /// joined an existing entry.
        /// </summary>
        private void ProcessFileRenamed(string fullPath, string fileType)
        {
            bool fileTypeFound = this.rawFileDataDictionaries.TryGetValue(fileType, out ConcurrentDictionary<string, RawFileData> dictionary);
            if (!fileTypeFound)
            {
                return;
            }

            // A rename event carries only the new path. The file is hashed into its entry, and the
            // old path is inferred as a stored path of that entry that no longer exists on disk.
            RawFileData addedData = this.AddRawFileData(dictionary, fullPath, notify: false);
            if (addedData == null)
            {
                return;
            }
            // Checks every stored path of the entry on disk, but only the first missing one is
            // removed.
            var collection = new { Data = addedData, DeletedFileName = addedData.FileNames.FirstOrDefault(f => !fileSystemProvider.FileExists(f)) };
            if (string.IsNullOrEmpty(collection.DeletedFileName))
            {
                if (addedData.FileNames.Count == 1)
                {
                    this.RaiseRawFilesAddedEvent(addedData);
                }
                else
                {
                    this.RaiseRawFilesReplacedEvent(addedData);
                }
                return;
            }

            RawFileData data = collection.Data;
            data.RemovePath(collection.DeletedFileName);
            RaiseRawFilesReplacedEvent(data);
            this.logger.Warning("PCU Dash Service: File has been renamed. ({0} -> {1})", collection.DeletedFileName, fullPath);
        }

        /// <summary>
        /// A path not currently stored is ignored, so a change to a file that failed to load
        /// earlier does not add it. Example: a.x, the only path of entry H1, is rewritten to
        /// content H2. H1 loses its last path and is Removed, then a new H2 entry is Added.
        /// </summary>
        private void ProcessFileChanged(string fullPath, string fileType)
        {
            bool fileTypeFound = this.rawFileDataDictionaries.TryGetValue(fileType, out ConcurrentDictionary<string, RawFileData> dictionary);
            if (!fileTypeFound)
            {
                return;
            }
            // Removes and re-adds the path, because the new contents may hash to a different
            // entry. Each step raises its own event.
            RawFileData removedItem = this.RemoveRawFileData(dictionary, fullPath, notify: true);
            if (removedItem != null)
            {
                // Looks the map up again by extension instead of reusing dictionary. It is the
                // same map unless a reload swapped the maps in between.
                RawFileData addedItem = this.AddRawFileData(this.rawFileDataDictionaries[fileType], fullPath, notify: true);
                if (addedItem != null)
                {
                    this.logger.Warning("PCUDash Service: File has been changed. ({0})", fullPath);
                }
            }
        }

        private void ProcessFileDeleted(string fullPath, string fileType)
        {
            string folderName = Path.GetDirectoryName(fullPath);
            // When the containing folder no longer exists, every stored path under it is dropped
            // in one batch instead of only this file.
            if (!this.fileSystemProvider.FolderExists(folderName))
            {
                // RemoveFileSystemWatcher removes the stored paths under the folder for this
                // extension and leaves rawFileWatcherDictionaries unchanged.
                this.RemoveFileSystemWatcher(folderName, fileType);
                this.logger.Warning("PCUDash Service: Monitored folder has been removed. ({0})", folderName);
                return;
            }
            // Files whose extension has no loaded map are ignored, as for other event types.
            if (this.rawFileDataDictionaries.TryGetValue(fileType, out ConcurrentDictionary<string, RawFileData> dictionary))
            {
                this.RemoveRawFileData(dictionary, fullPath, true);
            }
            this.logger.Warning("PCUDash Service: File has been deleted. ({0})", folderName);
        }

        /// <summary>
        /// When no folder is valid, it returns without touching the current maps or watchers.
        /// Otherwise it detaches the previous worker's handlers, so that run's result never reaches
        /// FileLoadingCompleted and LoadFiles disposes that run's watchers itself.
        /// </summary>
        private void Initialise()
        {
            this.rawFilesLocations = this.GetValidRawFilesLocations();
            if (!this.rawFilesLocations.Any())
            {
                this.IsBusy = false;
                return;
            }
            this.IsBusy = true;

            if (this.BackgroundWorker != null)
            {
                if (this.BackgroundWorker.IsBusy)
                {
                    // CancelAsync only requests cancellation. The old DoWork call already under
                    // way keeps running after its handler is detached below.
                    this.BackgroundWorker.CancelAsync();
                }
                this.BackgroundWorker.DoWork -= new DoWorkEventHandler(this.LoadFiles);
                this.BackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.FileLoadingCompleted);
            }

            this.BackgroundWorker = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = false
            };
            this.BackgroundWorker.DoWork += new DoWorkEventHandler(this.LoadFiles);
            this.BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.FileLoadingCompleted);
            // The string array is the worker argument. LoadFiles reads it back as IList<string>,
            // which arrays implement.
            this.BackgroundWorker.RunWorkerAsync(this.rawFilesLocations);
        }

        private void OnConfigurationUpdated(object sender, EventArgs e)
        {
            this.RefreshRawFiles(forceRefresh: false);
        }

        /// <summary>
        /// Builds complete new maps away from the shared state, so readers keep seeing the old
        /// catalogue until FileLoadingCompleted. Example: infos using ".a", ".a" and ".b" with two
        /// folders give two maps and up to four watchers. A null argument yields an empty result.
        /// </summary>
        public void LoadFiles(object sender, DoWorkEventArgs e)
        {
            ConcurrentDictionary<string, ConcurrentDictionary<string, RawFileData>> resultRawFileDataDictionaries =
                new ConcurrentDictionary<string, ConcurrentDictionary<string, RawFileData>>();
            ConcurrentDictionary<string, ConcurrentDictionary<string, IDisposable>> resultWatchers =
                new ConcurrentDictionary<string, ConcurrentDictionary<string, IDisposable>>();
            IList<string> folderList = (IList<string>)e.Argument;
            if (folderList != null)
            {
                IEnumerable<string> extensions = this.persistenceService.Get().Select(p => p.RawFileExtension).Distinct();
                foreach (string extension in extensions)
                {
                    ConcurrentDictionary<string, RawFileData> resultRawFileDataDictionary = new ConcurrentDictionary<string, RawFileData>();
                    ConcurrentDictionary<string, IDisposable> resultRawFileWatchersDictionary = new ConcurrentDictionary<string, IDisposable>();
                    foreach (string folder in folderList.TakeWhile(v => !e.Cancel))
                    {
                        this.ProcessFolder(folder, resultRawFileDataDictionary, e, extension);
                        IDisposable watcher = null;
                        // A folder for which the factory creates no watcher is still scanned but
                        // not monitored.
                        if (this.fileWatcherFactory.TryCreate(folder, extension, this.HandleRawFileFolderContentChanged, ref watcher))
                        {
                            resultRawFileWatchersDictionary.TryAdd(folder, watcher);
                        }
                    }
                    resultRawFileDataDictionaries.TryAdd(extension, resultRawFileDataDictionary);
                    resultWatchers.TryAdd(extension, resultRawFileWatchersDictionary);
                }
                // Watchers are swapped here on the worker thread, but the data maps are swapped
                // only in FileLoadingCompleted. A superseded run disposes its own watchers instead.
                if (sender is BackgroundWorker worker && worker != this.BackgroundWorker)
                {
                    foreach (IDisposable staleWatcher in resultWatchers.Values.SelectMany(w => w.Values))
                    {
                        staleWatcher.TryDispose();
                    }
                }
                else
                {
                    this.rawFileWatcherDictionaries = resultWatchers;
                }
            }
            e.Result = resultRawFileDataDictionaries;
        }

        /// <summary>
        /// Reloads when forceRefresh is true or when the valid folders differ from the last load,
        /// compared case-insensitively. Example: last ["C:\Data"], now ["c:\data"] gives no reload;
        /// now ["C:\Data","D:\More"] gives a reload. If no folder is valid any more, the watchers
        /// are disposed but the old entries stay listed, because Initialise returns early.
        /// </summary>
        public void RefreshRawFiles(bool forceRefresh)
        {
            string[] validFolders = GetValidRawFilesLocations();
            // The length check catches added or removed folders; Any catches a folder swapped for
            // another.
            bool foldersChanged = validFolders.Length != this.rawFilesLocations.Length
                                  || validFolders.Any(l => !this.rawFilesLocations.Contains(l, StringComparer.InvariantCultureIgnoreCase));
            if (foldersChanged || forceRefresh)
            {
                foreach (ConcurrentDictionary<string, IDisposable> watchers in this.rawFileWatcherDictionaries.Values)
                {
                    foreach (IDisposable watcher in watchers.Values)
                    {
                        watcher.TryDispose();
                    }
                    watchers.Clear();
                }
                this.rawFileWatcherDictionaries.Clear();

                this.Initialise();
            }
        }

        /// <summary>
        /// Adds, without notifying, every file matching fileType in folder and then, depth first,
        /// in each subfolder. An exception while listing or descending into subfolders is logged
        /// and ends the walk at that level, and files already added stay in the map. A failure
        /// listing a subfolder's files is caught by its parent's catch. The same failure for the
        /// top folder fails the whole run, which FileLoadingCompleted logs.
        /// </summary>
        private void ProcessFolder(string folder, ConcurrentDictionary<string, RawFileData> resultRawFileDataDictionary, CancelEventArgs e, string fileType)
        {
            List<IFileSystemInfoAdapter> files = new List<IFileSystemInfoAdapter>();
            files.AddRange(this.fileSystemProvider.GetFiles(folder, fileType, false, false, SearchOption.TopDirectoryOnly));
            foreach (IFileSystemInfoAdapter file in files.TakeWhile(f => !e.Cancel))
            {
                this.AddRawFileData(resultRawFileDataDictionary, file.Path, notify: false);
            }
            try
            {
                foreach (IFileSystemInfoAdapter subFolder in this.fileSystemProvider.GetDirectories(folder, false, false).TakeWhile(d => !e.Cancel))
                {
                    this.ProcessFolder(subFolder.Path, resultRawFileDataDictionary, e, fileType);
                }
            }
            catch (Exception exception)
            {
                this.logger.Error("Error processing PCUDash folder", exception);
            }
        }

        /// <summary>
        /// Each helper wraps its items in one RawFileCollectionChanged signal, and an empty array
        /// still sends one.
        /// </summary>
        private void RaiseRawFilesAddedEvent(params RawFileData[] addedItems)
        {
            this.signalBus.Send(new RawFileCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItems)));
        }

        private void RaiseRawFilesRemovedEvent(params RawFileData[] removedItems)
        {
            this.signalBus.Send(new RawFileCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems)));
        }

        private void RaiseRawFilesReplacedEvent(params RawFileData[] changedItems)
        {
            // Passes the same array as new and old items because entries are updated in place.
            this.signalBus.Send(new RawFileCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, changedItems, changedItems)));
        }

        /// <summary>
        /// Drops, without per-item signals, every stored path of this extension that
        /// RawFileData.ContainedFolderNames returns for path. It then sends one Removed signal for
        /// entries left with no paths and one Replaced signal for the rest, even when either set is
        /// empty.
        /// </summary>
        private void RemoveFileSystemWatcher(string path, string fileType)
        {
            bool dictionaryFound = this.rawFileDataDictionaries.TryGetValue(fileType, out ConcurrentDictionary<string, RawFileData> dictionary);
            if (!dictionaryFound)
            {
                return;
            }

            // Names are collected into a list first because RemoveRawFileData changes both the
            // entries' paths and the map.
            var names = dictionary.Values.SelectMany(d => d.ContainedFolderNames(path)).ToList();
            var removedItems = new List<RawFileData>();
            foreach (var name in names)
            {
                // Paths already removed elsewhere are skipped. Entries with no paths left were removed
                // from the map and are reported Removed, and the rest are reported Replaced.
                RawFileData removedData = this.RemoveRawFileData(dictionary, name, false);
                if (removedData != null)
                {
                    removedItems.Add(removedData);
                }
            }

            RawFileData[] toRemoveItems = removedItems.Where(d => d.FileNames.Count == 0).ToArray();
            RaiseRawFilesRemovedEvent(toRemoveItems);
            RawFileData[] toRefreshItems = removedItems.Where(d => d.FileNames.Count > 0).ToArray();
            RaiseRawFilesReplacedEvent(toRefreshItems);
        }

        /// <summary>
        /// Removes filePath from the first entry holding it and drops the entry from the map once
        /// no paths remain. Returns that entry, even when it still has other paths, or null when no
        /// entry held the path. Example: entry {a.x, b.x}; removing b.x keeps the entry (Replaced),
        /// and then removing a.x drops it (Removed).
        /// </summary>
        private RawFileData RemoveRawFileData(ConcurrentDictionary<string, RawFileData> rawFileDataDictionary, string filePath, bool notify)
        {
            // A linear scan over all entries, because the lookup is by path while the map is keyed
            // by hash. With no match, FirstOrDefault yields a default pair whose Value is null.
            var removedItem = rawFileDataDictionary.FirstOrDefault(kvp => kvp.Value.FileNames.Contains(filePath));
            string removedKey = removedItem.Key;
            RawFileData removedData = removedItem.Value;

            if (removedData != null)
            {
                removedData.RemovePath(filePath);
                if (removedData.FileNames.Count == 0 && rawFileDataDictionary.TryRemove(removedKey, out removedData))
                {
                    if (notify)
                    {
                        this.RaiseRawFilesRemovedEvent(removedData);
                    }
                }
                else if (notify)
                {
                    this.RaiseRawFilesReplacedEvent(removedData);
                }
            }
            return removedData;
        }

        #endregion
    }
}
