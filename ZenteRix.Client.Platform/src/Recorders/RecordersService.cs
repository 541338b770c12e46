using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Autofac;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Client.Platform.Recorders
{
    /// <summary>
    /// <see cref="IRecordersService"/>: the recorder types the plug-ins register (one controller each, a type
    /// registered once) and their recorders, which join the controller of their type when a
    /// <see cref="RecorderAdded"/> signal announces them and leave it on <see cref="RecorderRemoved"/>, which a recorder
    /// list's <see cref="RemoveRecorder"/> is announced as; a removed recorder is disposed, which stops it.
    /// While a recorder records, the free space of the disk its session store (a file data source) lies on is checked
    /// every polling period (seconds); below the threshold (MB) the recorder sends <see cref="RecorderLowDiskSpace"/> once,
    /// offering to stop its recording, and again only after the space was back or the recording restarted.
    /// The recorders kept at the service's persistence level are saved in the settings when the program shuts down
    /// (Recorders / LocalRecorders, one Recorder instance each, named by its identity, holding its type's identifier
    /// and its settings) and made again, initialised and set, once the program has started.
    /// While the service lives, a change of the machine's network availability is sent as <see cref="NetworkAvailabilityChanged"/>.
    /// </summary>
    public sealed class RecordersService : IRecordersService, IDisposable
    {
        private readonly List<RecorderTypeController> typeControllers = new List<RecorderTypeController>();
        private readonly ILogger logger;
        private readonly ILifetimeScope lifetimeScope;
        private readonly IDisposable addedSubscription;
        private readonly IDisposable removedSubscription;
        private readonly IDisposable removeSubscription;
        private const string LocalRecordersSubCategory = "LocalRecorders";
        private const string RecorderInstanceName = "Recorder";
        private readonly IDisposable stateSubscription;
        private readonly IDisposable initialisedSubscription;
        private readonly IDisposable shutdownSubscription;
        private readonly ISignalBus signalBus;
        private readonly IConfigurationService configurationService;
        private readonly Lazy<IRecordersMappingManager> recordersMappingManager;
        private readonly Lazy<ILiveSessionLoadManager> liveSessionLoadManager;
        private readonly Dictionary<Guid, IRecorder> recordingRecorders = new Dictionary<Guid, IRecorder>();
        private readonly HashSet<Guid> lowDiskSpaceRecorders = new HashSet<Guid>();
        private Timer diskSpaceTimer;

        public RecordersService(ISignalBus signalBus, ILogger logger, ILifetimeScope lifetimeScope, IConfigurationService configurationService,
            Lazy<IRecordersMappingManager> recordersMappingManager, Lazy<ILiveSessionLoadManager> liveSessionLoadManager)
        {
            this.recordersMappingManager = recordersMappingManager;
            this.liveSessionLoadManager = liveSessionLoadManager;
            this.logger = logger;
            this.lifetimeScope = lifetimeScope;
            this.signalBus = signalBus;
            this.configurationService = configurationService;
            addedSubscription = signalBus.Subscribe<RecorderAdded>(OnRecorderAdded);
            removedSubscription = signalBus.Subscribe<RecorderRemoved>(OnRecorderRemoved);
            removeSubscription = signalBus.Subscribe<RemoveRecorder>(s => signalBus.Send(new RecorderRemoved(s.Data)));
            stateSubscription = signalBus.Subscribe<RecorderStateChanged>(OnRecorderStateChanged);
            initialisedSubscription = signalBus.Subscribe<SystemInitialised>(_ => RestoreRecorders());
            shutdownSubscription = signalBus.Subscribe<SystemShutdown>(_ => SaveRecorders());
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        }

        public IEnumerable<IRecorderTypeController> RecorderTypeControllers
        {
            get
            {
                lock (typeControllers)
                {
                    return typeControllers.ToList();
                }
            }
        }

        public void Register<TRecorder>(Guid uniqueId, string name) where TRecorder : IRecorder
        {
            lock (typeControllers)
            {
                if (typeControllers.Any(c => c.Id == uniqueId))
                {
                    throw new InvalidOperationException($"A recorder type is already registered under {uniqueId}.");
                }

                typeControllers.Add(new RecorderTypeController(uniqueId, name, typeof(TRecorder), signalBus));
            }
        }

        /// <summary>
        /// The program keeps the recorders the user makes on this machine.
        /// </summary>
        public PersistenceLevel PersistenceLevel { get; } = PersistenceLevel.Local;

        /// <summary>
        /// Builds a recorder of the type's class, its constructor's services taken from the container; it carries the
        /// type's identifier as its registration id.
        /// </summary>
        public IRecorder CreateRecorder(Guid recorderTypeId)
        {
            var typeController = RecorderTypeControllers.OfType<RecorderTypeController>().FirstOrDefault(c => c.Id == recorderTypeId);
            if (typeController == null)
            {
                return null;
            }

            var recorderScope = lifetimeScope.BeginLifetimeScope(builder => builder.RegisterType(typeController.RecorderType).ExternallyOwned());
            var recorder = (IRecorder)recorderScope.Resolve(typeController.RecorderType);
            if (recorder is RecorderBase recorderBase)
            {
                recorderBase.RegistrationId = typeController.Id.ToString();
            }

            return recorder;
        }

        public void Dispose()
        {
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
            addedSubscription.Dispose();
            removedSubscription.Dispose();
            removeSubscription.Dispose();
            stateSubscription.Dispose();
            initialisedSubscription.Dispose();
            shutdownSubscription.Dispose();
            lock (recordingRecorders)
            {
                diskSpaceTimer?.Dispose();
                diskSpaceTimer = null;
            }
        }

        /// <summary>
        /// Writes the settings of the recorders kept at the service's level in place of those saved before.
        /// </summary>
        private void SaveRecorders()
        {
            var category = PlatformResources.SettingsCategoryRecorders;
            if (configurationService.TryGetMultiInstanceSettings(category, LocalRecordersSubCategory, RecorderInstanceName, out var savedRecorders))
            {
                foreach (var savedRecorder in savedRecorders)
                {
                    configurationService.RemoveInstance(category, LocalRecordersSubCategory, RecorderInstanceName, savedRecorder);
                }
            }

            foreach (var typeController in RecorderTypeControllers)
            {
                foreach (var recorder in typeController.Recorders.OfType<RecorderBase>().Where(r => r.HasPersistenceLevel(PersistenceLevel)))
                {
                    var settings = new Dictionary<string, string>
                    {
                        [nameof(IRecorder.RegistrationId)] = typeController.Id.ToString(),
                        [nameof(RecorderBase.Name)] = recorder.Name,
                        [nameof(RecorderBase.DataSource)] = recorder.DataSource,
                        [nameof(RecorderBase.DbEngine)] = recorder.DbEngine,
                        [nameof(RecorderBase.ExportFolder)] = recorder.ExportFolder,
                        [nameof(RecorderBase.AutoExportSessionsEnabled)] = recorder.AutoExportSessionsEnabled.ToString(),
                        [nameof(RecorderBase.PromoteToPrimary)] = recorder.PromoteToPrimary.ToString(),
                        [nameof(RecorderBase.RecorderColor)] = recorder.RecorderColor.ToString(),
                    };
                    foreach (var setting in recorder.GetSettings())
                    {
                        settings[setting.Key] = setting.Value;
                    }

                    foreach (var setting in settings.Where(s => s.Value != null))
                    {
                        configurationService.WriteInstanceValue(category, LocalRecordersSubCategory, RecorderInstanceName, recorder.InstanceIdentifier.ToString(), setting.Key, setting.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the saved recorders again, as the user's new recorders are made: of their registered type, kept at the
        /// service's level, initialised, then given their saved identity and settings, and held by their type.
        /// </summary>
        private void RestoreRecorders()
        {
            var category = PlatformResources.SettingsCategoryRecorders;
            if (!configurationService.TryGetMultiInstanceSettings(category, LocalRecordersSubCategory, RecorderInstanceName, out var savedRecorders))
            {
                return;
            }

            foreach (var savedRecorder in savedRecorders)
            {
                if (!configurationService.TryGetInstanceSettings(category, LocalRecordersSubCategory, RecorderInstanceName, savedRecorder, out var settings) ||
                    !settings.TryGetValue(nameof(IRecorder.RegistrationId), out var registrationId) ||
                    !Guid.TryParse(registrationId, out var recorderTypeId) ||
                    !(CreateRecorder(recorderTypeId) is RecorderBase recorder))
                {
                    logger.Warning($"Saved recorder {savedRecorder} is of no registered recorder type.");
                    continue;
                }

                if (Guid.TryParse(savedRecorder, out var instanceIdentifier))
                {
                    recorder.InstanceIdentifier = instanceIdentifier;
                }

                try
                {
                    recorder.AddPersistenceLevel(PersistenceLevel);
                    recorder.Initialise();
                    recorder.SetSettings(settings);
                    RecorderTypeControllers.First(c => c.Id == recorderTypeId).Add(recorder);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidOperationException)
                {
                    logger.Error($"Saved recorder {savedRecorder} not restored.", e);
                }
            }
        }

        private void OnRecorderAdded(RecorderAdded signal)
        {
            var typeController = signal.RecorderTypeController as RecorderTypeController
                ?? RecorderTypeControllers.OfType<RecorderTypeController>().FirstOrDefault(c => c.IsTypeOf(signal.Recorder));
            if (typeController == null)
            {
                logger.Warning($"Recorder {signal.Recorder.Name} is of no registered recorder type.");
                return;
            }

            typeController.Add(signal.Recorder);
        }

        private void OnRecorderRemoved(RecorderRemoved signal)
        {
            foreach (var typeController in RecorderTypeControllers.OfType<RecorderTypeController>())
            {
                typeController.Remove(signal.Recorder);
            }

            (signal.Recorder as IDisposable)?.Dispose();
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            signalBus.Send(new NetworkAvailabilityChanged(e.IsAvailable));
        }

        /// <summary>
        /// Polls the disk space (at once, then every polling period) while any recorder records. A recorder that starts
        /// recording has its live session loaded into each composite session it is mapped to (from the line for the first
        /// mapping of a set, as a recorder dropped on a set is).
        /// </summary>
        private void OnRecorderStateChanged(RecorderStateChanged signal)
        {
            var recorderId = signal.Recorder.InstanceIdentifier;
            if (signal.RecorderState.GetRecorderDataSourceState() == DataSourceState.Recording &&
                signal.PreviousRecorderState.GetRecorderDataSourceState() != DataSourceState.Recording)
            {
                foreach (var setMappings in recordersMappingManager.Value.GetMappings(recorderId).OfType<RecorderMappingItem>().GroupBy(m => m.CompositeSessionContainerId))
                {
                    var isLineMonitoring = true;
                    foreach (var mapping in setMappings)
                    {
                        liveSessionLoadManager.Value.LoadLiveSession(mapping.Model, signal.Recorder, isLineMonitoring);
                        isLineMonitoring = false;
                    }
                }
            }

            lock (recordingRecorders)
            {
                if (signal.RecorderState.GetRecorderDataSourceState() == DataSourceState.Recording)
                {
                    recordingRecorders[recorderId] = signal.Recorder;
                }
                else
                {
                    recordingRecorders.Remove(recorderId);
                    lowDiskSpaceRecorders.Remove(recorderId);
                }

                if (recordingRecorders.Count == 0)
                {
                    diskSpaceTimer?.Dispose();
                    diskSpaceTimer = null;
                }
                else if (diskSpaceTimer == null)
                {
                    var pollingSeconds = ReadRecordingSetting(PlatformResources.RecorderConfigLowDiskSpacePollingFrequencySettingName, 60);
                    diskSpaceTimer = new Timer(_ => CheckDiskSpace(), null, TimeSpan.Zero, TimeSpan.FromSeconds(Math.Max(1, pollingSeconds)));
                }
            }
        }

        private void CheckDiskSpace()
        {
            var thresholdInMb = ReadRecordingSetting(PlatformResources.RecorderConfigLowDiskSpaceThresholdSettingName, 1024);
            IRecorder[] recorders;
            lock (recordingRecorders)
            {
                recorders = recordingRecorders.Values.ToArray();
            }

            foreach (var recorder in recorders)
            {
                // A file store's disk only; a database server's data source names no disk of this machine.
                if (!Path.IsPathRooted(recorder.DataSource))
                {
                    continue;
                }

                long freeMb;
                try
                {
                    freeMb = new DriveInfo(Path.GetDirectoryName(recorder.DataSource)).AvailableFreeSpace / (1024 * 1024);
                }
                catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
                {
                    logger.Warning($"Free disk space of recorder {recorder.Name}'s store {recorder.DataSource} not read.", e);
                    continue;
                }

                lock (recordingRecorders)
                {
                    if (freeMb >= thresholdInMb)
                    {
                        lowDiskSpaceRecorders.Remove(recorder.InstanceIdentifier);
                        continue;
                    }

                    if (!recordingRecorders.ContainsKey(recorder.InstanceIdentifier) || !lowDiskSpaceRecorders.Add(recorder.InstanceIdentifier))
                    {
                        continue;
                    }
                }

                signalBus.Send(new RecorderLowDiskSpace(new RecorderLowDiskSpaceData(recorder.Name, thresholdInMb, recorder.StopRecording)));
            }
        }

        /// <summary>
        /// A Recorders / Recording setting (052 registers its default), the default given when none is registered.
        /// </summary>
        private int ReadRecordingSetting(string name, int defaultValue)
        {
            return configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryRecorders, PlatformResources.SettingsSubCategoryRecording, name, out var value)
                ? value
                : defaultValue;
        }
    }
}
