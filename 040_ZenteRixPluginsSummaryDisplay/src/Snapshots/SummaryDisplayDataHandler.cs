/*
 * Gathers per-lap statistics for the parameters shown on one summary display, keeps them in a
 * DisplayCache, and writes them to snapshot files. Session, parameter-set and circuit events call
 * RequestStatistics, which queues throttled work. That work splits the parameter sets into normal
 * and end-of-straight groups and builds, for each closed lap, the entries still missing from the
 * cache, then passes them to the statistics controller. Per-parameter completion events fill the
 * cache. The controller's completion event may then queue a snapshot, driven by the
 * shouldConsiderSnapshotOnNextCompletedStatisticsRefresh flag. The snapshot writes the cached
 * values for the chosen laps through a formatter. The shouldRetrieveData gate, the lap-count
 * baseline and a lock-guarded set of subscribed sessions are shared across all these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Extensions.ReadOnlyListExtensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using DisplayPropertyOptions = ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.SummaryDisplay.Configuration;
using ZenteRix.Plugins.SummaryDisplay.Enums;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.Models;
using ZenteRix.Plugins.SummaryDisplay.Models.DisplayCache;
using ZenteRix.Plugins.SummaryDisplay.Properties;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.SnapshotFormatters;

namespace ZenteRix.Plugins.SummaryDisplay.Snapshots
{
	#region

	#endregion

	/// <summary>
	/// Two kinds of queued work are keyed by the static Guids below. Statistics refreshes use the
	/// display's refresh-rate throttler and snapshot writes use a three-second throttler, both
	/// registered in OnRegisterProcessors.
	/// </summary>
	internal sealed class SummaryDisplayDataHandler
		: WorkQueueUpdateableBase, ISummaryDisplayDataHandler
	{
		/// <summary>
		/// Created once per process when the type is initialised, so every instance shares it. It
		/// only pairs Enqueue calls with the processor registered under the same id.
		/// </summary>
		private static readonly Guid RequestSnapshotWorkId = Guid.NewGuid();

		private static readonly Guid RequestStatisticsRefreshWorkId = Guid.NewGuid();

		private readonly ICircuitInformationProvider circuitInformationProvider;

		private readonly ICircuitService circuitService;

		private readonly IFileSystemProvider fileSystemProvider;

		private readonly ILogger logger;

		/// <summary>
		/// Guards sessionsWithLapEventSubscriptions, so that adding or removing a session and
		/// attaching or detaching its handlers happen as one step.
		/// </summary>
		private readonly object sessionLapSubscriptionLock;

		private readonly ISessionService sessionService;

		/// <summary>
		/// Holds the InstanceIdentifier of each composite session whose LapsRebuilt and
		/// ParametersChanged events this handler is attached to. Subscribing twice therefore never
		/// attaches the handlers twice, and unsubscribing only detaches handlers that were
		/// attached.
		/// </summary>
		private readonly HashSet<CompositeSessionIdentifier> sessionsWithLapEventSubscriptions;

		private readonly ISignalBus signalBus;

		private readonly ISnapshotFormatterFactory snapshotFormatterFactory;

		private readonly IStatisticsController statisticsController;

		private readonly ISummaryDisplayConfigurationService summaryDisplayConfigurationService;

		private readonly IWorkbookService workbookService;

		private readonly IWorkThrottlerFactory workThrottlerFactory;

		private readonly IXAxisMappingsController xAxisMappingsController;

		private bool automaticSnapshots;

		/// <summary>
		/// A private clone of the resolved circuit. Its main-straight start and end bound the
		/// end-of-straight requests. It stays null until a circuit is resolved.
		/// </summary>
		private CircuitData circuitData;

		private string eosParameterIdentifier;

		/// <summary>
		/// The set controller added to ParameterSetProvider for the end-of-straight reference
		/// parameter. It is reused while requiresEosReferenceParameterResolution is false or while
		/// its Identifier still matches eosParameterIdentifier.
		/// </summary>
		private IParameterSetController eosReferenceParameterSetController;

		private StatisticOption eosStatisticOption;

		private HideLapsOption hideLapsOption;

		/// <summary>
		/// Lap count from GetLapsForSnapshot at the last session change or rebuild.
		/// HandleCompositeSessionControllerLapsRebuilt compares against it to decide whether laps
		/// changed.
		/// </summary>
		private int lastSnapshotLapsCount;

		/// <summary>
		/// True when the last refresh found parameter set controllers but none were available.
		/// ProcessSnapshotToDataFile uses it to allow a write even though no primary session is
		/// available.
		/// </summary>
		private bool noAvailableParameterSetControllersOnMostRecentStatisticsRefresh;

		private bool requiresEosReferenceParameterResolution = true;

		/// <summary>
		/// Deferred snapshot request. Events that change what a snapshot would contain set it. A
		/// completed statistics request, or a refresh that finds nothing to fetch, consumes it and
		/// calls ConsiderAutomaticSnapshot.
		/// </summary>
		private bool shouldConsiderSnapshotOnNextCompletedStatisticsRefresh;

		/// <summary>
		/// Effective gate, equal to ShouldRetrieveDataForDisplay || AutomaticSnapshots.
		/// RefreshShouldRetrieveData mirrors it into the base ShouldUpdate and into
		/// statisticsController.ShouldUpdate.
		/// </summary>
		private bool shouldRetrieveData;

		private bool shouldRetrieveDataForDisplay;

		/// <summary>
		/// Throttles the statistics-refresh processor. Its interval comes from the display or
		/// workbook refresh rate and is changed by SetUpdateFrequencyHertz.
		/// </summary>
		private IWorkThrottler workThrottler;

		/// <summary>
		/// Passed to end-of-straight requests. It stays at its last value, possibly null, when the
		/// workbook names no mapping or no mapping matches the name.
		/// </summary>
		private IXAxisMappingInstance xAxisMappingInstance;

		/// <summary>
		/// The order matters. The throttler factory must be resolved before
		/// ProcessDisplayProperties creates workThrottler. Subscriptions follow so that later
		/// events are seen, and the final RefreshShouldRetrieveData syncs the gate.
		/// </summary>
		public SummaryDisplayDataHandler(
			IComponentResolver componentResolver,
			ICompositeSessionContainerController compositeSessionContainerController,
			Display display,
			IFileSystemProvider fileSystemProvider,
			ILogger logger,
			IParameterSetProvider parameterSetProvider,
			ISessionService sessionService,
			ISignalBus signalBus,
			ISnapshotFormatterFactory snapshotFormatterFactory,
			IStatisticsController statisticsController,
			ISummaryDisplayConfigurationService summaryDisplayConfigurationService,
			IWorkbookService workbookService,
			ICircuitInformationProvider circuitInformationProvider,
			ICircuitService circuitService,
			IXAxisMappingsController xAxisMappingsController
		) : base(componentResolver)
		{
			CompositeSessionContainerController = compositeSessionContainerController;
			Display = display;
			this.fileSystemProvider = fileSystemProvider;
			this.logger = logger;
			ParameterSetProvider = parameterSetProvider;
			this.sessionService = sessionService;
			this.signalBus = signalBus;
			this.snapshotFormatterFactory = snapshotFormatterFactory;
			this.statisticsController = statisticsController;
			this.summaryDisplayConfigurationService = summaryDisplayConfigurationService;
			this.workbookService = workbookService;
			this.circuitInformationProvider = circuitInformationProvider;
			this.circuitService = circuitService;
			this.xAxisMappingsController = xAxisMappingsController;
			Cache = new DisplayCache();

			sessionsWithLapEventSubscriptions = new HashSet<CompositeSessionIdentifier>();
			sessionLapSubscriptionLock = new object();

			workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();

			// Initialise early so debounce can be cancelled and prevent unnecessary workload during application startup
			InitialiseUpdateable(shouldRetrieveData);

			// Reads stored settings through the property setters. AutomaticSnapshots recomputes
			// the gate here, and HideLapsOption calls RequestStatistics, which returns early until
			// data retrieval is on and a primary session exists. At the InitialiseUpdateable call
			// above, shouldRetrieveData is still its default false.
			ProcessDisplayProperties();

			SubscribeToEvents();
			SubscribeToCompositeSessionContainerControllerEvents();

			// Changes state only if the gate computed from the two flags differs from
			// shouldRetrieveData.
			RefreshShouldRetrieveData();
		}

		public event EventHandler? NewLapAdded;

		public event EventHandler? StatisticsRefreshed;

		public bool AutomaticSnapshots
		{
			get
			{
				return automaticSnapshots;
			}
			set
			{
				// Turning automatic snapshots on alone is enough to switch data retrieval on, even
				// when the display itself does not need data.
				automaticSnapshots = value;
				RefreshShouldRetrieveData();
			}
		}

		public DisplayCache Cache { get; }

		public ICompositeSessionContainerController CompositeSessionContainerController { get; private set; }

		public Display Display { get; }

		public bool ExportColumnHeaders { get; set; }

		public HideLapsOption HideLapsOption
		{
			get
			{
				return hideLapsOption;
			}
			set
			{
				// Keeps the old value so the two options can be compared after assignment.
				HideLapsOption hideLapsOption = this.hideLapsOption;
				this.hideLapsOption = value;

				// Requests statistics on every assignment, even when the value is unchanged.
				RequestStatistics();

				// The snapshot is reconsidered only when the lap filter used for export changes.
				// For example, Never to Always gives false and true, so the flag is set. Always to
				// Grid gives true and true, so it is not.
				if (ShouldIgnoreInsignificantLapsInExport(hideLapsOption) != ShouldIgnoreInsignificantLapsInExport(value))
				{
					shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = true;
				}
			}
		}

		public bool IncludeHiddenColumns { get; set; }

		public IParameterSetProvider ParameterSetProvider { get; }

		public bool ShouldRetrieveDataForDisplay
		{
			get
			{
				return shouldRetrieveDataForDisplay;
			}
			set
			{
				// The display's own need for data is one input to the retrieval gate;
				// AutomaticSnapshots is the other.
				shouldRetrieveDataForDisplay = value;
				RefreshShouldRetrieveData();
			}
		}

		public PluginDisplayPropertyOptions.SnapshotExportType SnapshotExportType { get; set; }

		public PluginDisplayPropertyOptions.SnapshotFileFormat SnapshotFileFormat { get; set; }

		public string SnapshotFilename { get; set; }

		public string GetDisplayIdentity()
		{
			return Display.Identity;
		}

		public void Initialise()
		{
			// Detaches from the current container and its primary session before the field is
			// replaced, so handlers are not left on the old container.
			UnsubscribeFromCompositeSessionContainerEvents();

			// Attempt to find a composite session container with the configured display index
			CompositeSessionContainerController = sessionService.CompositeSessionContainerControllers
				.FirstOrDefault(
					s => s.SetNumber == Display.CompositeSessionContainerSetNumber
				);

			// FirstOrDefault gives null when no container has the display's set number. The
			// provider is then left as it was and nothing is subscribed.
			if (CompositeSessionContainerController != null)
			{
				ParameterSetProvider.CompositeSessionControllerContainerInstanceIdentifier =
					CompositeSessionContainerController.InstanceIdentifier;
				ParameterSetProvider.CompositeSessionContainerController = CompositeSessionContainerController;

				SubscribeToCompositeSessionContainerControllerEvents();
			}

			// Forces the next end-of-straight request to resolve the reference parameter again
			// against the current container.
			SetupEosReferenceParameter();
		}

		public void OnCompositeSessionContainerChanged(
			ICompositeSessionContainerController compositeSessionContainerController
		)
		{
			// Passing the same container again does nothing, so the cache and subscriptions
			// survive repeated notifications.
			if (CompositeSessionContainerController != null &&
				CompositeSessionContainerController.Equals(compositeSessionContainerController))
			{
				return;
			}

			UnsubscribeFromCompositeSessionContainerEvents();
			// The cached values belong to the old container's laps, so they are dropped before
			// switching.
			Cache.ClearCache();

			CompositeSessionContainerController = compositeSessionContainerController;

			if (compositeSessionContainerController != null)
			{
				// Only the primary-changed event is attached here. Session-level events are
				// attached below through SubscribeToCompositeSessionControllerEvents.
				compositeSessionContainerController.PrimaryCompositeSessionChanged +=
					HandleCompositeSessionContainerControllerPrimarySessionChanged;
			}

			if (IsPrimaryCompositeSessionAvailable())
			{
				// If we don't subscribe to the new session, the statistics won't retrieve until the user changes a parameter
				bool sessionNotSubscribedFor =
					SubscribeToCompositeSessionControllerEvents(compositeSessionContainerController?.PrimaryCompositeSession);

				if (shouldRetrieveData)
				{
					// A true result means the subscription call already resolved circuit data and
					// requested statistics. A second request is queued only when the session was
					// already subscribed.
					if (!sessionNotSubscribedFor)
					{
						// Only request statistics if we didn't already re subscribe to the new lap
						RequestStatistics();
					}

					shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = true;
				}

				// Sets the baseline so the next LapsRebuilt does not treat laps that already exist
				// as new ones.
				lastSnapshotLapsCount =
					GetLapsForSnapshot(compositeSessionContainerController.PrimaryCompositeSession).Count;
			}
			else
			{
				lastSnapshotLapsCount = 0;
			}

			// Always runs, even when no primary is available, so the provider points at the new
			// container or at none.
			RefreshParameterSetProvider();
		}

		public void OnStatisticsColumnsChanged()
		{
			// Column changes need no new statistics, but the next completed refresh may write a
			// snapshot.
			shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = true;
		}

		public void RefreshAllParameters()
		{
			// With the whole cache empty, GetParametersForThisLapRequest finds no entries, so
			// every set is fetched again for every closed lap.
			Cache.ClearCache();
			RequestStatistics();
		}

		public void RefreshParameter(IParameterController parameterController)
		{
			if (parameterController == null)
			{
				return;
			}

			// Only this parameter's entries are dropped. Other parameters keep their cache entries
			// and are skipped by the next refresh.
			Cache.ClearCacheForParameter(parameterController.InstanceIdentifier);
			RequestStatistics();
		}

		public void RefreshParameterSetProvider()
		{
			// Without a container, the identifier falls back to the default value of its type.
			ParameterSetProvider.CompositeSessionControllerContainerInstanceIdentifier =
				CompositeSessionContainerController?.InstanceIdentifier ?? default;
			ParameterSetProvider.CompositeSessionContainerController = CompositeSessionContainerController;

			if (shouldRetrieveData && IsPrimaryCompositeSessionAvailable())
			{
				// Parameters are synchronised only while retrieval is on and a primary session
				// exists.
				ParameterSetProvider.SynchroniseCompositeSessionContainerParameters();
			}
		}

		public void RequestSnapshot()
		{
			if (!IsPrimaryCompositeSessionAvailable())
			{
				return;
			}

			// The snapshot is not written here. The snapshot processor writes it later under its
			// three-second throttler.
			WorkQueue.Enqueue(RequestSnapshotWorkId);
		}

		public void RequestStatistics()
		{
			// Both conditions must hold. A disabled gate or a missing primary session drops the
			// request rather than queueing it.
			if (!shouldRetrieveData || !IsPrimaryCompositeSessionAvailable())
			{
				return;
			}

			WorkQueue.Enqueue(RequestStatisticsRefreshWorkId);
		}

		public void SetUpdateFrequencyHertz(TimeSpan value)
		{
			// Sets the statistics throttler's interval from the TimeSpan given. The snapshot
			// throttler keeps its three seconds.
			workThrottler.UpdateInterval = value;
		}

		public void SetupEosReferenceParameter()
		{
			// Does not remove a previously added reference set controller.
			// GetEosReferenceParameterSetController reuses it if its Identifier still matches.
			eosParameterIdentifier = circuitInformationProvider.EosReferenceParameter;
			eosStatisticOption = StatisticOption.EosValue;
			requiresEosReferenceParameterResolution = true;
		}

		/// <summary>
		/// Builds the lap list and formatter settings, then writes the cached statistics for those
		/// laps. Failures are logged and reported on the status bar instead of being thrown to the
		/// caller.
		/// </summary>
		public void SnapshotToDataFile()
		{
			ICompositeSessionController primarySession = CompositeSessionContainerController?.PrimaryCompositeSession;

			if (primarySession == null)
			{
				return;
			}

			List<ILap> laps = GetLapsForSnapshot(primarySession);

			// With no qualifying laps, for example a live session whose only lap is the open one,
			// no file is created.
			if (laps.Count == 0)
			{
				return;
			}

			// Construct SnapshotFormatterSettings
			var parameterControllers = new Dictionary<Guid, IParameterController>();

			foreach (IParameterController parameterController in ParameterSetProvider.AvailablePrimaryParameterControllers)
			{
				// Keyed by InstanceIdentifier. Dictionary.Add requires each identifier to be
				// unique.
				parameterControllers.Add(parameterController.InstanceIdentifier, parameterController);
			}

			// SnapshotFilename may include an absolute path, in which case it will be used to override the
			// default output directory specified in SnapshotsDirectory
			string relativeFilename = SnapshotFilename;

			// fetch the workbook snapshot directory from the options
			string outputFolderDirectory =
				summaryDisplayConfigurationService.GetSnapshotsDirectory();
			// For example, a directory of Snaps and a filename of Run.txt give Snaps\Run.txt,
			// which ProvideAbsolutePath then resolves according to SnapshotExportType.
			string outputPath = outputFolderDirectory + "\\" + relativeFilename;
			outputPath = SnapshotFileHelper.ProvideAbsolutePath(outputPath, SnapshotExportType);

			var snapshotFormatterSettings = new SnapshotFormatterSettings()
			{
				Format = SnapshotFileFormat,
				IncludeHiddenColumns = IncludeHiddenColumns,
				ExportColumnHeaders = ExportColumnHeaders,
				OutputPath = outputPath,
				ParameterControllers = parameterControllers,
				ExportType = SnapshotExportType
			};

			try
			{
				ISnapshotFormatter snapshotFormatter = snapshotFormatterFactory.Create(snapshotFormatterSettings);

				// Keeps only cache entries whose lap identifier matches a lap in the snapshot
				// list. Where is deferred, so the filter runs while the formatter enumerates
				// during Write.
				IEnumerable<ParameterStatisticsValues> parameterStatisticsValues = Cache.GetAllData().Where(
					(ParameterStatisticsValues cacheItem) => laps.Any((ILap s) => Equals(s.Identifier, cacheItem.Lap.Identifier))
				);

				// Creates the configured snapshots directory when it is missing.
				if (!fileSystemProvider.FolderExists(outputFolderDirectory))
				{
					fileSystemProvider.CreateFolder(outputFolderDirectory);
				}

				// FileMode.OpenOrCreate opens an existing file without truncating it.
				// FileShare.Read lets other readers open the file while it is written, and the
				// using block closes the stream even if Write throws.
				using (IFileStreamAdapter fileStreamAdapter = fileSystemProvider.OpenFileOrCreate(
					outputPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read
				))
				{
					snapshotFormatter.Write(fileStreamAdapter.Stream, laps, parameterStatisticsValues);
				}
			}
			catch (Exception exception)
			{
				// The short message points to the log. The detailed one adds the exception
				// message.
				string message = Resources.TextErrorGeneratingSnapshotFileWithPadding + outputPath +
								 Resources.TextSeeLogFileForMoreDetails;
				string detailedMessage = Resources.TextErrorGeneratingSnapshotFileWithPadding + outputPath +
										 Resources.TextExceptionWithPadding + exception.Message;

				LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, message, detailedMessage, true);
			}
		}

		protected override void OnDisposeManagedResources()
		{
			// Queued work is cancelled first, then the gate is cleared. RequestStatistics and the
			// session handlers then return early for any event that still arrives before
			// unsubscription.
			CancelWorkQueues(true);

			shouldRetrieveData = false;

			UnsubscribeFromCompositeSessionContainerEvents();
			UnsubscribeFromEvents();

			// This handler disposes the statistics controller it was given, so the controller must
			// not be used after this handler is disposed.
			statisticsController.Dispose();

			base.OnDisposeManagedResources();
		}

		protected override void OnRegisterProcessors()
		{
			// The refresh runs on the task pool, paced by workThrottler, whose interval
			// SetUpdateFrequencyHertz can change.
			WorkQueue.AddTaskPoolProcessor(
				RequestStatisticsRefreshWorkId, _ =>
				{
					ProcessRequestStatisticsForAllLaps();
				}, workThrottler, null, ProcessingMode.Normal, ConcurrencyMode.UpdateAndInterruptUpdate
			);

			IWorkThrottler snapshotWorkThrottler = workThrottlerFactory.CreateWorkThrottler(new TimeSpan(0, 0, 3));

			// Snapshot to data file - three seconds should suffice here.
			WorkQueue.AddTaskPoolProcessor(
				RequestSnapshotWorkId, _ =>
				{
					ProcessSnapshotToDataFile();
				}, snapshotWorkThrottler, null, ProcessingMode.Normal, ConcurrencyMode.UpdateAndInterruptUpdate
			);
		}

		private void ConsiderAutomaticSnapshot()
		{
			// Every automatic snapshot goes through here and then through RequestSnapshot, which
			// still needs a primary session.
			if (AutomaticSnapshots)
			{
				RequestSnapshot();
			}
		}

		private object GetDisplayPropertyValue(string propertyName, object defaultValue)
		{
			return Display.GetValue(propertyName, defaultValue);
		}

		/// <summary>
		/// Returns the parameters whose cache entry for this lap lacks an end-of-straight value; a
		/// missing entry also counts. For example, with three parameters of which one has a cached
		/// EosValue, two are returned.
		/// </summary>
		private IList<IParameterController> GetEosParametersForThisLapRequest(
			ILap lap,
			IEnumerable<IParameterController> parameters
		)
		{
			var eosParameters = new List<IParameterController>();

			foreach (IParameterController parameter in parameters)
			{
				ParameterStatisticsValues cacheEntry = Cache.GetLapDataForParameter(
					parameter.InstanceIdentifier, lap
				);

				if (cacheEntry != null)
				{
					if (cacheEntry.EosValue.HasValue)
					{
						continue;
					}
				}

				eosParameters.Add(parameter);
			}

			return eosParameters;
		}

		/// <summary>
		/// Returns the cached set controller when no re-resolution is pending, or when its
		/// Identifier still matches the configured one. Otherwise it looks the parameter up in the
		/// primary session and adds a new set controller. It returns null when the parameter is
		/// absent, and the caller then skips end-of-straight work.
		/// </summary>
		private IParameterSetController GetEosReferenceParameterSetController()
		{
			if (!requiresEosReferenceParameterResolution && eosReferenceParameterSetController != null)
			{
				return eosReferenceParameterSetController;
			}

			if (eosReferenceParameterSetController != null &&
				eosReferenceParameterSetController.Identifier == eosParameterIdentifier)
			{
				requiresEosReferenceParameterResolution = false;
				return eosReferenceParameterSetController;
			}

			// Relies on the caller having checked that PrimaryCompositeSession is non-null.
			IParameter parameter = CompositeSessionContainerController.PrimaryCompositeSession.Parameters.FirstOrDefault(
				(IParameter p) => p.Identifier == eosParameterIdentifier
			);

			if (parameter == null)
			{
				logger.Information(
					"End of straight parameter not defined or not found in primary session "
					+ eosParameterIdentifier + "."
				);

				return null;
			}

			eosReferenceParameterSetController = ParameterSetProvider.AddParameter(parameter, true);

			IParameterController parameterController = eosReferenceParameterSetController.FirstAvailableParameterController;
			// This flag makes ProcessRequestStatisticsForAllLaps skip the reference set, so it is
			// not fetched as an ordinary parameter.
			parameterController.SetValue("EndOfStraightReferenceParameter", true);
			parameterController.SetValue("StatisticsToDisplay", eosStatisticOption);

			// Cleared only on success. After a failed lookup the next request searches again.
			requiresEosReferenceParameterResolution = false;

			return eosReferenceParameterSetController;
		}

		/// <summary>
		/// Returns a new list each call, so callers may modify it. Only significant laps are kept
		/// when HideLapsOption is Always or Grid.
		/// </summary>
		private List<ILap> GetLapsForSnapshot(ICompositeSessionController primarySession)
		{
			List<ILap> laps = ShouldIgnoreInsignificantLapsInExport(HideLapsOption)
				? primarySession.Laps.Where((ILap l) => l.IsSignificantLap).ToList()
				: primarySession.Laps.ToList();

			// For a live session, the active lap under endtime is pushed first for a smooth UX. Where the lap
			// should end is then updated on Olympus, at which point it extends the original lap and then adds
			// the final lap (the one that we pushed first was the start of the new lap). We don't want to
			// include that intermediate lap in the output.
			if (primarySession.State == SessionState.Recording ||
				primarySession.State == SessionState.Paused)
			{
				// Live session
				ILap lap = primarySession.GetLapUnderPoint(primarySession.EndTime);
				// List.Remove returns false and changes nothing when no lap is under EndTime or
				// the lap was already filtered out.
				laps.Remove(lap);
			}

			return laps;
		}

		/// <summary>
		/// Returns the set controllers with at least one available parameter controller that needs
		/// fetching for this lap. For example, a set whose two controllers are cached with matching
		/// StatisticOption is skipped, while a set with one uncached controller is included as a
		/// whole. A set with no available controllers is never included.
		/// </summary>
		private IList<IParameterSetController> GetParametersForThisLapRequest(
			ILap lap,
			IEnumerable<IParameterSetController> parameters
		)
		{
			var match = new List<IParameterSetController>();

			foreach (IParameterSetController parameterSetController in parameters)
			{
				bool found = false;

				// found ends true when any controller has no cache entry or a stale one.
				// Controllers whose cached statistic already matches are passed over, and the
				// set is skipped only when every controller matches.
				foreach (IParameterController parameter in parameterSetController.AvailableParameterControllers)
				{
					ParameterStatisticsValues cacheEntry = Cache.GetLapDataForParameter(
						parameter.InstanceIdentifier, lap
					);

					if (cacheEntry != null)
					{
						StatisticOption statistic = parameter.GetValue<StatisticOption>("StatisticsToDisplay");

						if (cacheEntry.StatisticOption == statistic)
						{
							continue;
						}
					}

					found = true;
				}

				if (found)
				{
					match.Add(parameterSetController);
				}
			}

			return match;
		}

		/// <summary>
		/// Tries three sources in order: the stored SnapshotFilename, the name after the last
		/// backslash of the stored absolute path, and then the display title. The last two are
		/// written back to the display so the first source succeeds next time.
		/// </summary>
		private string GetSnapshotFileName()
		{
			// WorkSession2 calls storeSnapshotFilename directly to ensure that the file created is exactly as expected,
			// so it makes sense to use that value in preference to the new Snapshot filename
			string snapshotFilename = (string)GetDisplayPropertyValue("SnapshotFilename", string.Empty);

			if (!string.IsNullOrEmpty(snapshotFilename))
			{
				return snapshotFilename;
			}

			string snapshotDisplayPath = (string)GetDisplayPropertyValue("SnapshotAbsoluteFilePath", string.Empty);

			// Try and work out the filename from the stored path, it may not be possible
			if (!String.IsNullOrEmpty(snapshotDisplayPath) && snapshotDisplayPath.Contains("\\"))
			{
				// For example, a stored path of Out\Run.txt gives Run.txt. A path with no
				// backslash skips this step.
				string oldSnapshotFilename =
					snapshotDisplayPath.Substring(snapshotDisplayPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);

				// We don't accept the title for static snapshots to prevent wiping of user data, which was indicated by the below check
				if (!oldSnapshotFilename.StartsWith("[#DisplayTitle#]", StringComparison.Ordinal))
				{
					Display.SetValue("SnapshotFilename", oldSnapshotFilename);
					return oldSnapshotFilename;
				}
			}

			// Only XML gives .xml; every other format gives .txt.
			string extension = SnapshotFileFormat ==
							   PluginDisplayPropertyOptions.SnapshotFileFormat.XML
								? ".xml"
								: ".txt";

			// Slashes are replaced so the title cannot add directory levels. For example, a title
			// of A/B with Text format gives A-B.txt.
			string snapshotName = Display.Title.Replace("/", "-").Replace("\\", "-") +
								  extension;

			// Save off this snapshot name for reuse in the future
			Display.SetValue("SnapshotFilename", snapshotName);
			return snapshotName;
		}

		private void HandleCircuitChanged(object sender, CircuitData circuitChanged)
		{
			// A change is accepted only when no circuit is held yet, or when its File matches the
			// held one ignoring case under the current culture. Any other circuit is ignored.
			if (circuitData == null || string.Compare(
					circuitData.File, circuitChanged.File, StringComparison.CurrentCultureIgnoreCase
				) == 0)
			{
				// we inherently trust that this is a publicly visible circuit, and use it to set up this Display.
				circuitData = circuitChanged.Clone() as CircuitData;
				// End-of-straight values depend on the circuit's straight bounds, so only those
				// cached values are dropped before refetching.
				Cache.ClearEosParameterValues();
				RequestStatistics();
			}
		}

		private void HandleCircuitInformationProviderCircuitInformationReset(object sender, EventArgs eventArgs)
		{
			if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
			{
				return;
			}

			// Clears end-of-straight values, then resolves the circuit and x-axis mapping again
			// before requesting, so the refresh uses the new data.
			Cache.ClearEosParameterValues();
			SetupCircuitData();
			SetupXAxisMappingInstance();
			RequestStatistics();
		}

		private void HandleCompositeSessionContainerControllerPrimarySessionChanged(
			object sender,
			PrimaryCompositeSessionChangedEventArgs e
		)
		{
			// Detaching from the old primary before attaching to the new one keeps the tracking
			// set limited to sessions still of interest.
			if (e.OldPrimaryCompositeSessionController != null)
			{
				UnsubscribeFromCompositeSessionControllerEvents(
					e.OldPrimaryCompositeSessionController
				);

				Cache.ClearCache();
				lastSnapshotLapsCount = 0;
			}

			if (e.NewPrimaryCompositeSessionController != null)
			{
				// If this newly attaches to the session while it is the container's primary, it
				// also resolves the circuit and mapping and requests statistics.
				SubscribeToCompositeSessionControllerEvents(
					e.NewPrimaryCompositeSessionController
				);

				shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = true;
				lastSnapshotLapsCount = e.NewPrimaryCompositeSessionController == null
					? 0
					: GetLapsForSnapshot(e.NewPrimaryCompositeSessionController).Count;
			}
		}

		private void HandleCompositeSessionControllerLapsRebuilt(object sender, EventArgs e)
		{
			// Reacts only to rebuilds of the current primary session whose qualifying lap count
			// changed. For example, with a baseline of 4, a rebuild giving 5 raises NewLapAdded
			// and requests statistics, while one giving 4 does nothing. A rebuild giving 0 does
			// nothing and leaves the baseline at 4. A drop such as 5 to 3 also counts as a change.
			ICompositeSessionContainerController compositeSessionContainer = CompositeSessionContainerController;

			if (!shouldRetrieveData || !IsPrimaryCompositeSessionAvailable())
			{
				return;
			}

			var sourceSession = (ICompositeSessionController)sender;

			if (sourceSession == null)
			{
				return;
			}

			if (sourceSession.InstanceIdentifier != compositeSessionContainer.PrimaryCompositeSession.InstanceIdentifier)
			{
				return;
			}

			int lapsCount = GetLapsForSnapshot(sourceSession).Count;

			if (lapsCount <= 0 || lapsCount == lastSnapshotLapsCount)
			{
				return;
			}

			// Raised before the baseline moves, so subscribers see the event once for each change
			// in count.
			NewLapAdded?.Invoke(this, EventArgs.Empty);

			lastSnapshotLapsCount = lapsCount;

			RequestStatistics();
			shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = true;
		}

		private void HandleCompositeSessionControllerParametersChanged(object sender, EventArgs e)
		{
			// Runs for any session this handler is attached to, not just the primary.
			ParameterSetProvider.SynchroniseCompositeSessionContainerParameters();
		}

		private void
			HandleParameterControllerEosStatisticDataRequestComplete(object sender, IEosStatistic eosStatistic)
		{
			// An end-of-straight result without a lap is attributed to the first lap of the
			// primary session. With no such lap, the result is dropped.
			ILap readOnlyList = eosStatistic.Lap ?? CompositeSessionContainerController?.PrimaryCompositeSession?.
				Laps.FirstOrDefault();

			if (readOnlyList == null)
			{
				return;
			}

			IParameterController availableParameterController = (IParameterController)sender;

			// Only results from the provider's available primary controllers are cached. Results
			// from other controllers, such as ones already removed, are ignored.
			if (!ParameterSetProvider.AvailablePrimaryParameterControllers.Contains(availableParameterController))
			{
				return;
			}

			// The controller's position in that list is passed to the cache along with the result.
			var index = ParameterSetProvider.AvailablePrimaryParameterControllers.IndexOf(availableParameterController);

			Cache.UpdateCache(availableParameterController, index, eosStatistic);
		}

		private void HandleParameterControllerStatisticDataRequestComplete(
			object sender,
			ParameterStatisticDataRequestCompleteEventArgs result
		)
		{
			if (result.Statistics == null)
			{
				return;
			}

			// Same fallback as the end-of-straight handler. Here the Lap stored with the result is
			// taken from result.Lap.
			ILap readOnlyList =
				result.Statistics?.Lap ?? CompositeSessionContainerController?.PrimaryCompositeSession?.Laps
				   .FirstOrDefault();

			if (readOnlyList == null)
			{
				return;
			}

			IParameterController availableParameterController = (IParameterController)sender;

			if (!ParameterSetProvider.AvailablePrimaryParameterControllers.Contains(availableParameterController))
			{
				return;
			}

			var index = ParameterSetProvider.AvailablePrimaryParameterControllers.IndexOf(availableParameterController);

			Cache.UpdateCache(availableParameterController, index, result.Statistics, result.Lap);
		}

		private void HandleParameterSetProviderDisposed(object sender, EventArgs e)
		{
			// Detaches from the provider that raised the event.
			var parameterSetProvider = (IParameterSetProvider)sender;

			parameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
			parameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
			parameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
			parameterSetProvider.ParameterControllerCleared -= HandleParameterSetProviderParameterControllerCleared;
			ParameterSetProvider.ParameterSetControllerAdded -= HandleParameterSetProviderParameterSetControllerAdded;
			ParameterSetProvider.ParameterSetControllerRemoved -= HandleParameterSetProviderParameterSetControllerRemoved;
		}

		private void HandleParameterSetProviderParameterControllerAdded(
			object sender,
			ParameterControllerEventArgs e
		)
		{
			// Registering also calls RequestStatistics, so a newly added parameter is fetched
			// without waiting for a session change.
			RegisterForStatistics(e.Parameter);
			SubscribeToStatisticsForParameter(e.Parameter);
		}

		private void HandleParameterSetProviderParameterControllerCleared(
			object sender,
			ParameterControllerEventArgs e
		)
		{
			// Only stops listening for results. The registration and cached entries are kept.
			UnsubscribeFromStatisticsForParameter(e.Parameter);
		}

		private void HandleParameterSetProviderParameterControllerRemoved(
			object sender,
			ParameterControllerEventArgs e
		)
		{
			IParameterController parameterController = e.Parameter;

			// Unregisters the parameter, drops its cached entries and stops listening. After this
			// its results are neither requested nor cached.
			UnregisterStatistics(parameterController);
			Cache.RemoveParameterEntries(parameterController.InstanceIdentifier);
			UnsubscribeFromStatisticsForParameter(e.Parameter);
		}

		private void HandleParameterSetProviderParameterSetControllerAdded(
			object sender,
			ParameterSetControllerEventArgs e
		)
		{
			// A new set needs statistics first, so the snapshot waits for the next completed
			// refresh.
			shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = true;
		}

		private void HandleParameterSetProviderParameterSetControllerRemoved(
			object sender,
			ParameterSetControllerEventArgs e
		)
		{
			// A removed set needs no new statistics, so a snapshot is considered at once.
			ConsiderAutomaticSnapshot();
		}

		private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
		{
			ICompositeSessionContainerController compositeSessionContainer = CompositeSessionContainerController;

			if (!shouldRetrieveData || !IsPrimaryCompositeSessionAvailable())
			{
				return;
			}

			// Ignores sessions loaded into other containers and any that are not primary.
			if (e.CompositeSessionContainerController.InstanceIdentifier != compositeSessionContainer.InstanceIdentifier)
			{
				return;
			}

			ICompositeSessionController compositeSession = e.CompositeSessionController;

			if (compositeSession == null || !compositeSession.IsPrimary)
			{
				return;
			}

			// Attaches first, then clears the cache and resolves circuit and mapping again. If the
			// attach call also requested statistics, both requests go to the same work id.
			SubscribeToCompositeSessionControllerEvents(e.CompositeSessionController);
			Cache.ClearCache();
			SetupCircuitData();
			SetupXAxisMappingInstance();
			RequestStatistics();
		}

		private void HandleSessionServiceCompositeSessionUnloaded(
			object sender,
			CompositeSessionRemovedEventArgs e
		)
		{
			if (!shouldRetrieveData)
			{
				return;
			}

			ICompositeSessionContainerController compositeSessionContainer = CompositeSessionContainerController;

			if (compositeSessionContainer == null)
			{
				return;
			}

			if (e.CompositeSessionContainerInstanceIdentifier != compositeSessionContainer.InstanceIdentifier)
			{
				return;
			}

			// The cache is cleared only when the container has no available primary session after
			// the unload.
			if (!IsPrimaryCompositeSessionAvailable())
			{
				Cache.ClearCache();
			}
		}

		private void HandleSessionServiceCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs e)
		{
			// Detaches before the session goes away. Sessions not in the tracking set are left
			// unchanged.
			UnsubscribeFromCompositeSessionControllerEvents(e.CompositeSessionController);
		}

		private void HandleSessionServiceLiveSessionClosed(object sender, SessionSummaryEventArgs e)
		{
			ICompositeSessionController compositeSession =
				CompositeSessionContainerController?.PrimaryCompositeSession;

			if (compositeSession == null)
			{
				return;
			}

			// Only the first session of the primary composite model is compared with the closed
			// live session's key.
			List<SessionModel> sessions = compositeSession.CompositeSessionModel.Sessions;

			if (!sessions.Any())
			{
				return;
			}

			if (sessions[0].Key == (Guid)e.SessionSummary.Key)
			{
				RequestStatistics();
				shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = true;
			}
		}

		/// <summary>
		/// Both normal and end-of-straight completions arrive here. When both are pending, the
		/// first completion consumes the snapshot flag and the second only raises
		/// StatisticsRefreshed.
		/// </summary>
		private void HandleStatisticsRequestCompleted(object sender, EventArgs e)
		{
			if (shouldConsiderSnapshotOnNextCompletedStatisticsRefresh)
			{
				shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = false;
				ConsiderAutomaticSnapshot();
			}

			StatisticsRefreshed?.Invoke(this, EventArgs.Empty);
		}

		private bool IsPrimaryCompositeSessionAvailable()
		{
			return CompositeSessionContainerController?.IsPrimaryCompositeSessionAvailable() ?? false;
		}

		private void ProcessDisplayProperties()
		{
			// Read workbook and display properties
			TimeSpan frequency = Display
				.GetValue(
					"AutoDataRefreshRateHz",
					workbookService.CurrentWorkbook.GetValue("AutoDataRefreshRateHz", DisplayPropertyOptions.AutoDataRefreshRatesHz.Twice)
				).ConvertToTimeSpan();

			workThrottler = workThrottlerFactory.CreateWorkThrottler(frequency);

			// The legacy SnapshotOnNewLap value is the fallback when AutomaticSnapshots is not
			// stored. If neither is stored, the value is false.
			AutomaticSnapshots = (bool)GetDisplayPropertyValue(
				"AutomaticSnapshots", GetDisplayPropertyValue("SnapshotOnNewLap", false)
			);

			// Not bothering with the deprecated properties of this enum (they were null, so this enum is stored
			// as a byte directly in the display properties)
			object rawValue = GetDisplayPropertyValue(
				"SnapshotFileFormat", PluginDisplayPropertyOptions.SnapshotFileFormat.Text
			);

			// Enum.ToObject accepts the stored raw byte or the enum default alike.
			SnapshotFileFormat =
				(PluginDisplayPropertyOptions.SnapshotFileFormat)
				Enum.ToObject(typeof(PluginDisplayPropertyOptions.SnapshotFileFormat), rawValue);

			// Runs after SnapshotFileFormat is set, so a name built from the title gets the
			// extension of the loaded format.
			SnapshotFilename = GetSnapshotFileName();

			object snapshotExportType = GetDisplayPropertyValue(
				"SnapshotExportType", PluginDisplayPropertyOptions.SnapshotExportType.Absolute
			);

			// Any stored value other than Absolute, including unknown ones, becomes
			// RelativeToApplication.
			SnapshotExportType = snapshotExportType.Equals(PluginDisplayPropertyOptions.SnapshotExportType.Absolute)
				? PluginDisplayPropertyOptions.SnapshotExportType.Absolute
				: PluginDisplayPropertyOptions.SnapshotExportType.RelativeToApplication;

			ExportColumnHeaders = (bool)GetDisplayPropertyValue(
				"ExportColumnHeaders", true
			);
			IncludeHiddenColumns = (bool)GetDisplayPropertyValue(
				"IncludeHiddenColumns", false
			);

			object hideLapsOptionRawValue = GetDisplayPropertyValue(
				"HideLapsOption", HideLapsOption.Never
			);

			// Goes through the setter, so it also calls RequestStatistics and may set the snapshot
			// flag.
			HideLapsOption = (HideLapsOption)Enum.ToObject(typeof(HideLapsOption), hideLapsOptionRawValue);
		}

		/// <summary>
		/// Finds, for every closed lap, the flagged parameters that lack a cached end-of-straight
		/// value. It then issues one request through the reference set controller, bounded by the
		/// circuit's main straight.
		/// </summary>
		private void ProcessRequestEndOfStraightStatisticsForAllLaps(
			IReadOnlyList<IParameterController> scopedParameterControllers
		)
		{
			// This is the status indicating that we need to defer snapshot creation until all parameters
			// rather than only the requested parameters update or there are no available parameter
			// set controllers (such as an ALDT with a static secondary).
			noAvailableParameterSetControllersOnMostRecentStatisticsRefresh = false;

			if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
			{
				return;
			}

			// Check whether there are any available parameters and abort if there aren't
			if (ParameterSetProvider.ParameterSetControllers.Any() &&
				!ParameterSetProvider.ParameterSetControllers.Any(psc => psc.IsAvailable))
			{
				noAvailableParameterSetControllersOnMostRecentStatisticsRefresh = true;
				return;
			}

			if (circuitData == null)
			{
				SetupCircuitData();
			}

			var pendingLaps = new Dictionary<ILap, IEnumerable<IParameterController>>();

			foreach (ILap lap in GetLapsForSnapshot(CompositeSessionContainerController.PrimaryCompositeSession))
			{
				// A lap without an end time is still open and is skipped until it closes.
				if (!lap.EndTime.HasValue)
				{
					continue;
				}

				IList<IParameterController> eosParametersForThisLapRequest =
					GetEosParametersForThisLapRequest(lap, scopedParameterControllers);

				if (eosParametersForThisLapRequest == null || eosParametersForThisLapRequest.Count == 0)
				{
					continue;
				}

				pendingLaps.Add(lap, eosParametersForThisLapRequest);
			}

			if (pendingLaps.Any())
			{
				// there is work to be completed, and we assume we can complete it all in one run.
				IParameterSetController endOfStraightParameterSetController = GetEosReferenceParameterSetController();

				// Without a reference parameter nothing is requested and the snapshot flag is left
				// for later.
				if (endOfStraightParameterSetController == null)
				{
					return;
				}

				// eosReferenceParameterSetController is the singular parameter set controller to use as a thread to execute the statistic
				// requests, so do that.
				double low = 0d;
				double high = 0d;

				if (circuitData != null)
				{
					low = circuitData.Circuit.MainStraightStart;
					high = circuitData.Circuit.MainStraightEnd;
				}

				statisticsController.RefreshEosStatistics(
					CompositeSessionContainerController.PrimaryCompositeSession,
					endOfStraightParameterSetController,
					xAxisMappingInstance,
					coalesceSequentialDUs: true,
					pendingLaps,
					low,
					high
				);
			}
			else
			{
				// No completion event follows when nothing was requested, so the deferred snapshot
				// is considered here instead.
				if (shouldConsiderSnapshotOnNextCompletedStatisticsRefresh)
				{
					shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = false;
					ConsiderAutomaticSnapshot();
				}
			}
		}

		/// <summary>
		/// Builds two lists from each set's first available controller. Sets flagged for
		/// end-of-straight appear in both, so they get normal statistics and end-of-straight
		/// values. Normal statistics are requested first.
		/// </summary>
		private void ProcessRequestStatisticsForAllLaps()
		{
			var parameterSetControllers = new List<IParameterSetController>();
			var eosParameterSetControllers = new List<IParameterController>();

			foreach (IParameterSetController parameterSetController in ParameterSetProvider.ParameterSetControllers)
			{
				IParameterController parameterController = parameterSetController.FirstAvailableParameterController;

				// Skip parameter controllers marked as an End of Straight Reference parameters.
				// They are handled by the regular introduction parameter set controllers that reference them.
				if (parameterController != null &&
					!parameterController.GetValue<bool>("EndOfStraightReferenceParameter"))
				{
					if (parameterController.GetValue<bool>("EndOfStraightStatisticsToDisplay"))
					{
						// End-of-straight work is tracked per parameter controller, while normal
						// work is tracked per set controller.
						eosParameterSetControllers.Add(parameterSetController.FirstAvailableParameterController);
					}

					parameterSetControllers.Add(parameterSetController);
				}
			}

			if (parameterSetControllers.Count > 0)
			{
				// Go get the normal statistics
				ProcessRequestStatisticsForAllLaps(parameterSetControllers);
			}

			if (eosParameterSetControllers.Count > 0)
			{
				// get the EOS statistics
				ProcessRequestEndOfStraightStatisticsForAllLaps(eosParameterSetControllers);
			}
		}

		/// <summary>
		/// Same shape as the end-of-straight path. Every closed lap with at least one stale or
		/// uncached set goes into a single RefreshDataStatistics call.
		/// </summary>
		private void ProcessRequestStatisticsForAllLaps(
			IReadOnlyList<IParameterSetController> scopedParameterControllers
		)
		{
			// This is the status indicating that we need to defer snapshot creation until all parameters rather than only the requested
			// parameters update or there are no available parameter set controllers (such as an ALDT with a static secondary).
			noAvailableParameterSetControllersOnMostRecentStatisticsRefresh = false;

			if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
			{
				return;
			}

			if (ParameterSetProvider.ParameterSetControllers.Any() &&
				!ParameterSetProvider.ParameterSetControllers.Any(psc => psc.IsAvailable))
			{
				noAvailableParameterSetControllersOnMostRecentStatisticsRefresh = true;
				return;
			}

			List<ILap> laps = GetLapsForSnapshot(CompositeSessionContainerController.PrimaryCompositeSession);

			var pending = new Dictionary<ILap, IEnumerable<IParameterSetController>>();

			foreach (ILap lap in laps)
			{
				if (!lap.EndTime.HasValue)
				{
					continue;
				}

				IList<IParameterSetController> parametersForThisLapRequest =
					GetParametersForThisLapRequest(lap, scopedParameterControllers);

				if (parametersForThisLapRequest == null || parametersForThisLapRequest.Count == 0)
				{
					continue;
				}

				pending.Add(lap, parametersForThisLapRequest);
			}

			if (pending.Any())
			{
				// there is work to be completed. We assume we can complete it all in one run.

				statisticsController.RefreshDataStatistics(
					CompositeSessionContainerController.PrimaryCompositeSession, pending
				);
			}
			else
			{
				if (shouldConsiderSnapshotOnNextCompletedStatisticsRefresh)
				{
					shouldConsiderSnapshotOnNextCompletedStatisticsRefresh = false;
					ConsiderAutomaticSnapshot();
				}
			}
		}

		private void ProcessSnapshotToDataFile()
		{
			// SnapshotToDataFile still returns without writing when PrimaryCompositeSession is
			// null.
			if (IsPrimaryCompositeSessionAvailable() || noAvailableParameterSetControllersOnMostRecentStatisticsRefresh)
			{
				SnapshotToDataFile();
			}
		}

		private void RefreshShouldRetrieveData()
		{
			// For example, with the display not needing data and automatic snapshots switched on,
			// the gate becomes true. Both the base updateable and the statistics controller are
			// switched on together.
			bool shouldUpdate = ShouldRetrieveDataForDisplay || AutomaticSnapshots;

			if (shouldRetrieveData != shouldUpdate)
			{
				ShouldUpdate = shouldUpdate;
				shouldRetrieveData = shouldUpdate;
				statisticsController.ShouldUpdate = shouldUpdate;
			}
		}

		private void RegisterForStatistics(IParameterController parameterController)
		{
			IParameterController[] controllers = { parameterController };

			// Registered one controller at a time at work-session level, then statistics are
			// requested so the new parameter is fetched.
			statisticsController.RegisterForStatistics(controllers, StatisticLevel.WorkSession);

			RequestStatistics();
		}

		private void SetupCircuitData()
		{
			if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
			{
				return;
			}

			// Resolving the circuit also resets the end-of-straight reference, so it is looked up
			// again on the next request.
			SetupEosReferenceParameter();

			IList<CircuitResolutionErrors> error = new List<CircuitResolutionErrors>();

			// When resolution fails, the previous circuitData is kept. The error list is not read
			// afterwards.
			if (circuitInformationProvider.TryGetCircuitForCompositeSession(
					CompositeSessionContainerController?.PrimaryCompositeSession,
					CircuitInformationProvider.GlobalCircuitResolutionMode, out CircuitData circuit, ref error
				))
			{
				// copy it
				circuitData = circuit.Clone() as CircuitData;
			}
		}

		/// <summary>
		/// Returns false and leaves any previous instance in place when there is no primary
		/// session, no workbook mapping name or no mapping with that name.
		/// </summary>
		private bool SetupXAxisMappingInstance()
		{
			if (CompositeSessionContainerController?.PrimaryCompositeSession == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(circuitService.WorkbookXAxisMappingName))
			{
				// no x axis mapping name defined for the workbook.
				return false;
			}

			IXAxisMappingAdapter xAxisMapping = xAxisMappingsController.XAxisMappings.FirstOrDefault(
				(IXAxisMappingAdapter mapping) => mapping.Name == circuitService.WorkbookXAxisMappingName
			);

			if (xAxisMapping == null)
			{
				// there is no x axis mapping for the selected name.
				return false;
			}

			xAxisMappingInstance = xAxisMappingsController.GetXAxisMappingInstanceFor(
				xAxisMapping, CompositeSessionContainerController
			);

			return true;
		}

		private bool ShouldIgnoreInsignificantLapsInExport(HideLapsOption option)
		{
			// These two options export only significant laps. Any other option keeps every lap.
			return option == HideLapsOption.Always || option == HideLapsOption.Grid;
		}

		private void SubscribeToCompositeSessionContainerControllerEvents()
		{
			if (CompositeSessionContainerController == null)
			{
				return;
			}

			// Attaches to primary changes and to the current primary session's events, if there is
			// one.
			CompositeSessionContainerController.PrimaryCompositeSessionChanged +=
				HandleCompositeSessionContainerControllerPrimarySessionChanged;

			SubscribeToCompositeSessionControllerEvents(CompositeSessionContainerController?.PrimaryCompositeSession);
		}

		/// <summary>
		/// Returns true only when it newly attached to the session while that session is the
		/// container's current primary. The circuit setup, mapping setup and statistics request
		/// then run after the lock is released. A session already in the tracking set returns false
		/// and nothing is attached again.
		/// </summary>
		private bool SubscribeToCompositeSessionControllerEvents(ICompositeSessionController compositeSession)
		{
			if (compositeSession == null)
			{
				return false;
			}

			bool sessionNotSubscribedFor = false;

			// Guard to ensure on one thread at a time does an addition/removal
			lock (sessionLapSubscriptionLock)
			{
				if (!sessionsWithLapEventSubscriptions.Contains(compositeSession.InstanceIdentifier))
				{
					sessionsWithLapEventSubscriptions.Add(compositeSession.InstanceIdentifier);

					compositeSession.LapsRebuilt += HandleCompositeSessionControllerLapsRebuilt;
					compositeSession.ParametersChanged += HandleCompositeSessionControllerParametersChanged;

					// If we are for the new composite session being primary, notify
					ICompositeSessionContainerController currentContainer = CompositeSessionContainerController;

					if (currentContainer?.PrimaryCompositeSession != null &&
						compositeSession.InstanceIdentifier == currentContainer.PrimaryCompositeSession.InstanceIdentifier)
					{
						sessionNotSubscribedFor = true;
					}
				}
			}

			if (sessionNotSubscribedFor)
			{
				SetupCircuitData();
				SetupXAxisMappingInstance();
				RequestStatistics();
			}

			return sessionNotSubscribedFor;
		}

		private void SubscribeToEvents()
		{
			ParameterSetProvider.Disposed += HandleParameterSetProviderDisposed;
			ParameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;
			ParameterSetProvider.ParameterControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;
			ParameterSetProvider.ParameterControllerCleared += HandleParameterSetProviderParameterControllerCleared;
			ParameterSetProvider.ParameterSetControllerAdded +=
				HandleParameterSetProviderParameterSetControllerAdded;
			ParameterSetProvider.ParameterSetControllerRemoved +=
				HandleParameterSetProviderParameterSetControllerRemoved;

			sessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
			sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;
			sessionService.CompositeSessionUnloading += HandleSessionServiceCompositeSessionUnloading;
			sessionService.LiveSessionClosed += HandleSessionServiceLiveSessionClosed;

			// Normal and end-of-straight completions share one handler, which consumes the
			// snapshot flag and raises StatisticsRefreshed.
			statisticsController.StatisticsRequestCompleted += HandleStatisticsRequestCompleted;
			statisticsController.EosStatisticsRequestCompleted += HandleStatisticsRequestCompleted;

			circuitInformationProvider.CircuitInformationReset +=
				HandleCircuitInformationProviderCircuitInformationReset;

			circuitService.CircuitChanged += HandleCircuitChanged;
		}

		private void SubscribeToStatisticsForParameter(IParameterController parameterController)
		{
			// Results are written to the cache from these two events. Without this subscription,
			// registered statistics never reach the cache.
			parameterController.StatisticDataRequestComplete += HandleParameterControllerStatisticDataRequestComplete;
			parameterController.EosStatisticRequestComplete += HandleParameterControllerEosStatisticDataRequestComplete;
		}

		private void UnregisterStatistics(IParameterController parameterSetController)
		{
			statisticsController.UnregisterFromStatistics(parameterSetController, StatisticLevel.WorkSession);
		}

		private void UnsubscribeFromCompositeSessionContainerEvents()
		{
			if (CompositeSessionContainerController != null)
			{
				// Detaches the primary session's events before the container's primary-changed
				// event.
				if (CompositeSessionContainerController.PrimaryCompositeSession != null)
				{
					UnsubscribeFromCompositeSessionControllerEvents(
						CompositeSessionContainerController.PrimaryCompositeSession
					);
				}

				CompositeSessionContainerController.PrimaryCompositeSessionChanged -=
					HandleCompositeSessionContainerControllerPrimarySessionChanged;
			}
		}

		private void UnsubscribeFromCompositeSessionControllerEvents(ICompositeSessionController compositeSession)
		{
			if (compositeSession == null)
			{
				return;
			}

			// Ensure only one thread does event subscription/unsubscription at a time, and tracking set prevents duplicates
			lock (sessionLapSubscriptionLock)
			{
				// Don't unsubscribe if for some reason the session is not already being observed
				if (!sessionsWithLapEventSubscriptions.Remove(compositeSession.InstanceIdentifier))
				{
					return;
				}

				compositeSession.LapsRebuilt -= HandleCompositeSessionControllerLapsRebuilt;
				compositeSession.ParametersChanged -= HandleCompositeSessionControllerParametersChanged;
			}
		}

		private void UnsubscribeFromEvents()
		{
			// Mirrors SubscribeToEvents, so every handler attached there is detached here on
			// dispose.
			ParameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
			ParameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
			ParameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
			ParameterSetProvider.ParameterControllerCleared -= HandleParameterSetProviderParameterControllerCleared;
			ParameterSetProvider.ParameterSetControllerAdded -=
				HandleParameterSetProviderParameterSetControllerAdded;
			ParameterSetProvider.ParameterSetControllerRemoved -=
				HandleParameterSetProviderParameterSetControllerRemoved;

			sessionService.CompositeSessionLoaded -= HandleSessionServiceCompositeSessionLoaded;
			sessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;
			sessionService.CompositeSessionUnloading -= HandleSessionServiceCompositeSessionUnloading;
			sessionService.LiveSessionClosed -= HandleSessionServiceLiveSessionClosed;

			statisticsController.StatisticsRequestCompleted -= HandleStatisticsRequestCompleted;
			statisticsController.EosStatisticsRequestCompleted -= HandleStatisticsRequestCompleted;

			circuitInformationProvider.CircuitInformationReset -=
				HandleCircuitInformationProviderCircuitInformationReset;

			circuitService.CircuitChanged -= HandleCircuitChanged;
		}

		private void UnsubscribeFromStatisticsForParameter(IParameterController parameterController)
		{
			// Also used when a controller is cleared, so it stops caching results without being
			// unregistered.
			parameterController.StatisticDataRequestComplete -=
				HandleParameterControllerStatisticDataRequestComplete;

			parameterController.EosStatisticRequestComplete -=
				HandleParameterControllerEosStatisticDataRequestComplete;
		}
	}
}
