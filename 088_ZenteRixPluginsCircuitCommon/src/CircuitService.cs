/*
 * Keeps an in-memory catalogue of circuit files found under a configured folder, keyed by file
 * path. On construction, and whenever a saved configuration changes the folder, it scans the
 * folder tree on a BackgroundWorker into a fresh dictionary, then swaps that dictionary in on
 * completion and raises CircuitCollectionChanged. The worker also creates watchers for .ckt and
 * .cktx files. Watcher events are marshalled to the dispatcher, where they add, reload or remove
 * single entries. Loading picks the legacy text reader or the JSON persistence service by file
 * format, then derives start and end distances for segments and sectors. The service also exposes
 * the current workbook's global X-axis mapping name and fills it with the workbook's first mapping
 * when it is empty.
 */
namespace ZenteRix.Plugins.Circuit.Common
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Windows;
    using ZenteRix.Api;
    using ZenteRix.Api.Configuration;
    using ZenteRix.Api.Core;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Extensions;
    using ZenteRix.Api.Model;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.Workbooks;
    using ZenteRix.Api.Status;
    using ZenteRix.Platform.Properties;

    public sealed class CircuitService : ICircuitService
    {
        private readonly IWorkbookService workbookService;
        private readonly IDataContractPersistenceService dataContractPersistenceService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IAtlasFileWatcherFactory fileWatcherFactory;
        private readonly ILoadLegacyCircuitService loadLegacyCircuitService;
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly IConfigurationService configurationService;
        private readonly ISignalBus signalBus;

        /// <summary>
        /// Watcher on .cktx files. LoadFiles passes it by ref so the factory can store the new
        /// watcher here, and OnConfigurationSaved disposes it before rescanning.
        /// </summary>
        private IDisposable a10FileWatcher;
        /// <summary>
        /// Watcher on .ckt files, handled the same way as the .cktx watcher.
        /// </summary>
        private IDisposable a9FileWatcher;
        /// <summary>
        /// Kept so that a later Initialise can ask a scan that is still running to cancel.
        /// </summary>
        private BackgroundWorker fileLoadingWorker;
        /// <summary>
        /// Keyed by circuit file path. A finished scan replaces this whole instance rather than
        /// merging into it.
        /// </summary>
        private ConcurrentDictionary<string, CircuitData> circuits = new ConcurrentDictionary<string, CircuitData>();

        public CircuitService(
            IAtlasFileWatcherFactory fileWatcherFactory,
            IFileSystemProvider fileSystemProvider,
            IDispatcherSchedulerProvider schedulerProvider,
            ILoadLegacyCircuitService loadLegacyCircuitService,
            IDataContractPersistenceService dataContractPersistenceService,
            IConfigurationService configurationService,
            IWorkbookService workbookService,
            ISignalBus signalBus,
            ILogger logger)
        {
            this.fileWatcherFactory = fileWatcherFactory;
            this.fileSystemProvider = fileSystemProvider;
            this.schedulerProvider = schedulerProvider;
            this.loadLegacyCircuitService = loadLegacyCircuitService;
            this.dataContractPersistenceService = dataContractPersistenceService;
            this.workbookService = workbookService;
            this.configurationService = configurationService;
            this.signalBus = signalBus;
            this.logger = logger;

            // The handler is subscribed before the first Initialise so that a later configuration
            // save can restart scanning for a new folder.
            configurationService.ConfigurationSaved += this.OnConfigurationSaved;

            // Starts the first scan from the constructor. The scan runs on a worker thread, so
            // with a valid folder the catalogue is still empty and IsBusy is true when
            // construction returns.
            this.Initialise();
        }

        public event EventHandler<CircuitData> CircuitChanged;

        public event EventHandler CircuitCollectionChanged;

        public event EventHandler WorkbookXAxisMappingChanged;

        /// <summary>
        /// Set by Initialise from configuration; it is an empty string when the setting is missing.
        /// </summary>
        public string CircuitsLocation { get; private set; }

        /// <summary>
        /// True from the start of a scan until FileLoadingCompleted runs, whatever the outcome;
        /// false at once when the folder does not exist.
        /// </summary>
        public bool IsBusy { get; private set; }

        public string WorkbookXAxisMappingName
        {
            // Null when there is no current workbook.
            get => this.workbookService.CurrentWorkbook?.GlobalXAxisMappingName;

            set
            {
                this.workbookService.CurrentWorkbook.GlobalXAxisMappingName = value;
                // Subscribers receive the new name as the sender argument, not this service.
                this.WorkbookXAxisMappingChanged?.Invoke(value, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A null path gives null, and the Auto name gives the shared Auto instance. Any path not
        /// in the catalogue also falls back to Auto rather than null.
        /// </summary>
        public CircuitData GetCircuitByFile(string path)
        {
            if (path == null)
            {
                return null;
            }

            if (path == CircuitData.Auto.Name)
            {
                return CircuitData.Auto;
            }

            if (this.circuits.TryGetValue(path, out var circuitData))
            {
                return circuitData;
            }

            return CircuitData.Auto;
        }

        public IList<CircuitData> GetCircuits()
        {
            // Sorted by name, then type, then newest timestamp first, so entries that share a name
            // and type list their latest one first.
            var circuits = this.circuits.Values.OrderBy(c => c.Name).ThenBy(c => c.Type).ThenByDescending(c => c.TimeStamp).ToList();

            // A clone of Auto, not the shared instance, heads the list at index 0, so the returned
            // list is never empty.
            var auto = CircuitData.Auto.Clone() as CircuitData;
            circuits.Insert(0, auto);

            return circuits;
        }

        public bool Save(string path, Circuit circuit)
        {
            // A null or empty path returns false without calling the persistence service;
            // otherwise the result is that service's TrySave outcome.
            return !string.IsNullOrEmpty(path) && this.dataContractPersistenceService.TrySave(path, circuit);
        }

        public void AddCircuit(string path, bool notify)
        {
            // Loads into the live catalogue; with notify true, CircuitChanged is raised for the
            // new entry.
            this.AddCircuit(path, this.circuits, notify);
        }

        public Circuit LoadCircuit(string path)
        {
            bool loadCircuitSucceeded = false;
            Circuit circuit = null;

            // The legacy check runs first, so a file that matches both checks is read as legacy. A
            // file that matches neither leaves the flag false and returns null.
            if (CircuitConstants.IsLegacyFileFormat(this.fileSystemProvider, path))
            {
                loadCircuitSucceeded = this.loadLegacyCircuitService.TryLoad(path, out circuit);
                if (loadCircuitSucceeded)
                {
                    // Legacy positions hold their start in Distance, so the A9 pass shifts them
                    // into start and end pairs and ends the last one at the lap distance.
                    this.PopulateA9CircuitDistances(circuit.Segments, circuit.Distance);
                    this.PopulateA9CircuitDistances(circuit.Sectors, circuit.Distance);
                }
            }
            else if (CircuitConstants.IsA10FileFormat(this.fileSystemProvider, path))
            {
                loadCircuitSucceeded = this.dataContractPersistenceService.TryLoad(path, out circuit);
                if (loadCircuitSucceeded)
                {
                    // Persisted positions already hold their end distance, so the A10 pass only
                    // fills in each start.
                    this.PopulateA10CircuitDistances(circuit.Segments, circuit.Distance);
                    this.PopulateA10CircuitDistances(circuit.Sectors, circuit.Distance);
                }
            }

            if (!loadCircuitSucceeded)
            {
                return null;
            }

            return circuit;
        }

        /// <summary>
        /// A circuit that fails to load or has no data points leaves any existing entry for the
        /// path unchanged; otherwise the entry is replaced or added. The same method fills the
        /// worker's private dictionary during a scan (with notify false) and the live dictionary
        /// for watcher events.
        /// </summary>
        private void AddCircuit(string path, ConcurrentDictionary<string, CircuitData> circuitsDictionary, bool notify)
        {
            var circuit = this.LoadCircuit(path);

            if (circuit != null)
            {
                if (circuit.DataPoints == null || circuit.DataPoints.Empty())
                {
                    this.logger.Error($"Cannot load circuit {circuit?.Name ?? path}, as it contains no data points");
                    return;
                }

                var newCircuit = new CircuitData(this.fileSystemProvider, path, circuit);
                if (circuitsDictionary.ContainsKey(path))
                {
                    circuitsDictionary[path] = newCircuit;
                }
                else
                {
                    circuitsDictionary.TryAdd(path, newCircuit);
                }

                if (notify)
                {
                    this.CircuitChanged?.Invoke(this, newCircuit);
                }
            }
        }

        /// <summary>
        /// Example: Distance values 100, 250 and 500 give StartDistance 0, 100 and 250, so each
        /// position runs from the previous end to its own Distance.
        /// </summary>
        private void PopulateA10CircuitDistances<T>(List<T> positions, double circuitDistance) where T : CircuitPosition
        {
            var circuitPositionsCount = positions.Count;
            // With zero or one position the list is cleared outright, so such a circuit ends up
            // with no positions of that kind.
            if (circuitPositionsCount <= 1)
            {
                positions.Clear();
                return;
            }

            double previousDistance = 0;

            // Populating the startDistance not changing the CircuitPosition distance 
            for (int i = 0; i < circuitPositionsCount - 1; i++)
            {
                positions[i].StartDistance = previousDistance;
                previousDistance = positions[i].Distance;
            }

            positions.Last().StartDistance = previousDistance;
        }

        /// <summary>
        /// Example: Distance values 0, 100 and 250 with a 500 lap become the ranges 0 to 100, 100
        /// to 250 and 250 to 500. Each position's own value becomes its start, and the next
        /// position's value becomes its end.
        /// </summary>
        private void PopulateA9CircuitDistances<T>(List<T> positions, double circuitDistance) where T : CircuitPosition
        {
            var circuitPositionsCount = positions.Count;
            // As in the A10 pass, fewer than two positions empties the list.
            if (circuitPositionsCount <= 1)
            {
                positions.Clear();
                return;
            }

            // Populating the startDistance and changing the circuitPositions distances
            for (var i = 0; i < circuitPositionsCount - 1; i++)
            {
                positions[i].StartDistance = positions[i].Distance;
                positions[i].Distance = positions[i + 1].Distance;
            }

            // Finishing the last one by adding the circuit distance
            positions.Last().StartDistance = positions[circuitPositionsCount - 1].Distance;
            // The line above reads the last entry's Distance, which the loop left untouched, as
            // its start. Only then is Distance overwritten with the lap length, so the order of
            // these two assignments matters.
            positions.Last().Distance = circuitDistance;
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context captured by RunWorkerAsync,
        /// if there is one. A cancelled or failed run keeps the previous catalogue, and IsBusy is
        /// cleared in every case.
        /// </summary>
        private void FileLoadingCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null && e.Result != null)
            {
                // The scan result replaces the live dictionary wholesale.
                this.circuits = (ConcurrentDictionary<string, CircuitData>)e.Result;

                var count = this.circuits.Count;
                this.logger.Information($"Circuit Service: Processed {count} circuit files");
                this.CircuitCollectionChanged?.Invoke(this, EventArgs.Empty);
            }
            else if (e.Error != null)
            {
                this.logger.Error("Circuit Service: Loading circuit files failed", e.Error);
            }

            this.IsBusy = false;
        }

        private void HandleCircuitFileFolderContentChanged(object sender, FileSystemEventArgs e)
        {
            // Watcher callbacks arrive off the dispatcher; the work is scheduled onto it so that
            // catalogue updates and events are raised from that one scheduler.
            this.schedulerProvider.Dispatcher.Schedule(() =>
            {
                CircuitData removedCircuit;
                switch (e.ChangeType)
                {
                    case WatcherChangeTypes.Created:
                        this.AddCircuit(e.FullPath, true);
                        break;

                    case WatcherChangeTypes.Deleted:
                        // A deletion raises no CircuitChanged, only the collection event below.
                        this.circuits.TryRemove(e.FullPath, out removedCircuit);
                        break;

                    case WatcherChangeTypes.Changed:
                        this.AddCircuit(e.FullPath, true);
                        break;

                    case WatcherChangeTypes.Renamed:
                        // A rename is handled from the new path only. The first catalogued file
                        // that no longer exists on disk is taken as the old name and removed, then
                        // the new path is loaded. Example: renaming a.ckt to b.ckt drops the a.ckt
                        // entry, if it is the first missing one, and adds b.ckt.
                        removedCircuit = this.circuits.Where(c => !this.fileSystemProvider.FileExists(c.Key)).FirstOrDefault().Value;
                        if (removedCircuit != null)
                        {
                            this.circuits.TryRemove(removedCircuit.File, out removedCircuit);
                        }

                        this.AddCircuit(e.FullPath, true);
                        break;

                    default:
                        // Any other change type throws inside the scheduled action, on the
                        // dispatcher.
                        throw new ArgumentOutOfRangeException();
                }

                // Raised after every handled change, in addition to any CircuitChanged raised by
                // AddCircuit.
                this.CircuitCollectionChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        private string GetCircuitsPath()
        {
            // A missing setting yields an empty location rather than null, and Initialise then
            // tests that location with FolderExists.
            if (!this.configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocation, out var value))
            {
                return string.Empty;
            }

            return value;
        }

        private void Initialise()
        {
            this.CircuitsLocation = this.GetCircuitsPath();

            // Without a valid folder no scan or watchers start, but the default X-axis mapping is
            // still applied.
            if (!this.fileSystemProvider.FolderExists(this.CircuitsLocation))
            {
                this.IsBusy = false;

                var message = $"Circuit Service: Unable to initialise because path invalid ({this.CircuitsLocation})";
                this.logger.Error(message);
                this.signalBus.SendStatusMessage(PlatformResources.InitialiseCircuitInvalidPath, StatusMessageState.Error);
                this.SetDefaultXAxisMapping();
                return;
            }

            this.IsBusy = true;

            // A scan still running for the previous folder is asked to cancel. LoadFiles checks
            // for this after its scan and then drops its result.
            if (this.fileLoadingWorker != null && this.fileLoadingWorker.IsBusy)
            {
                this.fileLoadingWorker.CancelAsync();
            }

            this.fileLoadingWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = false };
            this.fileLoadingWorker.DoWork += this.LoadFiles;
            this.fileLoadingWorker.RunWorkerCompleted += this.FileLoadingCompleted;

            // The folder goes in as the worker argument, and LoadFiles reads it back with
            // ToString.
            this.fileLoadingWorker.RunWorkerAsync(this.CircuitsLocation);

            // Runs at once on the calling thread, without waiting for the scan.
            this.SetDefaultXAxisMapping();
        }

        private void SetDefaultXAxisMapping()
        {
            // An existing name is kept. Only an empty or missing name is replaced by the first
            // mapping's title, which goes through the setter and raises
            // WorkbookXAxisMappingChanged.
            if (!string.IsNullOrEmpty(this.WorkbookXAxisMappingName))
            {
                return;
            }

            var workbookXAxisMapping = this.workbookService.CurrentWorkbook?.XAxisMappings?.FirstOrDefault();
            if (workbookXAxisMapping != null)
            {
                this.WorkbookXAxisMappingName = workbookXAxisMapping.Title;
            }
        }

        /// <summary>
        /// Runs on the worker thread. Circuits go into a fresh dictionary, so the live catalogue
        /// stays untouched until FileLoadingCompleted swaps it in.
        /// </summary>
        public void LoadFiles(object sender, DoWorkEventArgs e)
        {
            var resultCircuits = new ConcurrentDictionary<string, CircuitData>();

            var folder = e.Argument.ToString();
            this.ProcessFolder(folder, resultCircuits, e);

            // Checked only after the whole tree has been scanned; a cancelled run also skips
            // creating watchers.
            if (sender is BackgroundWorker worker && worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // A failure to create a watcher is logged and signalled, but the scan result is still
            // returned.
            if (!this.fileWatcherFactory.TryCreate(this.CircuitsLocation, ".ckt", this.HandleCircuitFileFolderContentChanged, ref this.a9FileWatcher))
            {
                var message = "An exception happened in CircuitService.LoadFiles() when trying to create a fileWatcher.";
                this.logger.Error(message);
                this.signalBus.SendErrorMessage(message);
            }

            // The second watcher covers .cktx files with the same handler.
            if (!this.fileWatcherFactory.TryCreate(this.CircuitsLocation, ".cktx", this.HandleCircuitFileFolderContentChanged, ref this.a10FileWatcher))
            {
                var message = "An exception happened in CircuitService.LoadFiles() when trying to create a fileWatcher.";
                this.logger.Error(message);
                this.signalBus.SendErrorMessage(message);
            }

            e.Result = resultCircuits;
        }

        /// <summary>
        /// Disposing the old watchers before Initialise stops change events from the previous
        /// folder. Initialise then starts a new scan, which creates fresh watchers.
        /// </summary>
        private void OnConfigurationSaved(object sender, EventArgs e)
        {
            var circuitsLocation = this.GetCircuitsPath();
            var xAxisMappingName = this.WorkbookXAxisMappingName;
            if (circuitsLocation != this.CircuitsLocation || xAxisMappingName != this.WorkbookXAxisMappingName)
            {
                this.a9FileWatcher.TryDispose();
                this.a10FileWatcher.TryDispose();

                this.Initialise();
            }
        }

        /// <summary>
        /// Collects the .ckt and then the .cktx files of this folder only and loads each into the
        /// scan's dictionary without raising events. It then descends into each sub-folder, so the
        /// whole tree ends up in one flat dictionary keyed by path.
        /// </summary>
        private void ProcessFolder(string folder, ConcurrentDictionary<string, CircuitData> resultCircuits, CancelEventArgs e)
        {
            var files = new List<IFileSystemInfoAdapter>();
            files.AddRange(this.fileSystemProvider.GetFiles(folder, ".ckt", false, false, SearchOption.TopDirectoryOnly));
            files.AddRange(this.fileSystemProvider.GetFiles(folder, ".cktx", false, false, SearchOption.TopDirectoryOnly));
            // e.Cancel is set by LoadFiles only after the scan, so a cancelled run scans to the end
            // and LoadFiles then drops its result.
            foreach (var file in files.TakeWhile(f => !e.Cancel))
            {
                this.AddCircuit(file.Path, resultCircuits, false);
            }

            // Recurse into sub-folders
            try
            {
                // An exception while listing or walking sub-folders is logged and ends the descent
                // for this folder; circuits already added stay in the result.
                foreach (var folderInfo in this.fileSystemProvider.GetDirectories(folder, false, false).TakeWhile(d => !e.Cancel))
                {
                    this.ProcessFolder(folderInfo.Path, resultCircuits, e);
                }
            }
            catch (Exception ex)
            {
                this.logger.Error("Error processing circuits folder", ex);
            }
        }
    }
}
