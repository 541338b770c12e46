/*
 * Builds parameter data access objects (PDAs) for the single session set by ConfigureSession, and
 * picks a build path by parameter type. Data-source and scalar parameters get a channel selector
 * and a data processor pipeline, which is file-backed when the session is a file session and the
 * parameter is not in memory. Virtual parameters get a pipeline built around a compiled function,
 * and function parameters go through the function PDA provider. String identifiers are first
 * parsed into regular, trend or filter forms, and the PdaFactory singleton is the fallback. The
 * class can also turn lap crossings of the coverage cursor into lap statistics for PDAs that have
 * statistics stores, and publish lap events for them.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Common.Threading;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Parameters;
using PRIDETIX.SqlRace.Domain.Repositories.Statistics;
using PRIDETIX.SqlRace.Domain.VirtualParameters;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    internal sealed class PdaController : IPdaController, ISessionSpecific, IDisposable
    {
        /// <summary>
        /// Created and owned here; it only delivers the delayed lap-statistics-persisted event and
        /// is disposed in Dispose.
        /// </summary>
        private readonly IActionQueue backgroundProcessor;
        /// <summary>
        /// Guards pdasWithStatsStores between ConfigureForStatsProcessing, which adds to it, and
        /// GetPdasWithStatsStores, which snapshots it.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Readonly and set to false in the constructor; while it is false, SetCoverageCursor and
        /// ConfigureForStatsProcessing return at once.
        /// </summary>
        private readonly bool enableBackgroundStatisticsProcessing;
        private readonly IEventAggregator eventAggregator;
        private readonly IFunctionPdaProvider functionPdaProvider;
        private readonly IImmediateDataProviderFactory immediateDataProviderFactory;
        private readonly IMetricsService2 metricsService;
        private readonly IParameterDataAccessObjectsTracker parameterDataAccessObjectsTracker;
        private readonly IParameterValueObjectPool parameterValueObjectPool;
        /// <summary>
        /// Holds the PDAs, keyed by parameter identifier, that have been given a StatisticsStore,
        /// with at most one PDA for each identifier.
        /// </summary>
        private readonly IDictionary<string, ParameterDataAccess> pdasWithStatsStores;

        private readonly ISampleArrayFactory sampleArrayFactory;
        private readonly IStatisticsRepository statisticsRepository;

        /// <summary>
        /// Null until ConfigureSession runs and again after Dispose; CreatePda(string) returns null
        /// while it is null.
        /// </summary>
        private Session activeSession;
        private IChannelDataReader channelDataReader;
        /// <summary>
        /// The last position passed to SetCoverageCursor, starting at the session start; it is
        /// reported as the previous position in lap events.
        /// </summary>
        private long coverageCursorPosition;
        /// <summary>
        /// Start time of the lap that contains the last cursor position, or -1 when no lap starts
        /// at or before that position.
        /// </summary>
        private long currentLapStartTime;

        private PdaCounters pdaCounters;
        private PdaExecutionTimingsCountersBase pdaExecutionTimingsCounters;
        private PdaExecutionTimingsCountersBase virtualPdaExecutionTimingsCounters;
        private IParameterPdaFactory parameterPdaFactory;

        public PdaController(IStatisticsRepository statisticsRepository, IEventAggregator eventAggregator, IMetricsService2 metricsService, IParameterDataAccessObjectsTracker parameterDataAccessObjectsTracker, IParameterValueObjectPool parameterValueObjectPool, IImmediateDataProviderFactory immediateDataProviderFactory, IFunctionPdaProvider functionPdaProvider, ISampleArrayFactory sampleArrayFactory)
        {
            this.statisticsRepository = statisticsRepository;
            this.backgroundProcessor = new ActionQueue();
            this.eventAggregator = eventAggregator;
            this.metricsService = metricsService;
            this.parameterDataAccessObjectsTracker = parameterDataAccessObjectsTracker;
            this.enableBackgroundStatisticsProcessing = false;
            this.pdasWithStatsStores = new Dictionary<string, ParameterDataAccess>();
            this.parameterValueObjectPool = parameterValueObjectPool;
            this.immediateDataProviderFactory = immediateDataProviderFactory;
            this.functionPdaProvider = functionPdaProvider;
            this.sampleArrayFactory = sampleArrayFactory;
        }

        private bool Disposed { get; set; }

        /// <summary>
        /// The class has no finalizer, so disposing is always true on this path.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Must run before any CreatePda overload. It sets the session, resets the coverage cursor
        /// to the session start, and takes the primary channel reader that every selector and
        /// pipeline is built on. It also configures the function provider and builds a new
        /// parameter PDA factory bound to these counters.
        /// </summary>
        public void ConfigureSession(Session session, PdaCounters counters, PdaExecutionTimingsCountersBase pdaExecTimeCounters, PdaExecutionTimingsCountersBase virtualPdaExecTimingsCounters)
        {
            this.virtualPdaExecutionTimingsCounters = virtualPdaExecTimingsCounters;
            this.pdaExecutionTimingsCounters = pdaExecTimeCounters;
            this.pdaCounters = counters;
            this.activeSession = session;
            this.coverageCursorPosition = this.activeSession.StartTime;
            this.channelDataReader = this.activeSession.SessionChannelContext.PrimaryChannelDataReader;
            this.functionPdaProvider.Configure(this.activeSession, this.pdaCounters, this.pdaExecutionTimingsCounters);
            this.parameterPdaFactory = new ParameterPdaFactory(this.activeSession, this.parameterValueObjectPool, this.metricsService, this.sampleArrayFactory, counters);
        }

        public ParameterDataAccessBase CreatePda(string parameterIdentifier)
        {
            // Just return Null if no sessions have been configured
            if (this.activeSession == null)
            {
                return null;
            }

            // Parse returns null for an identifier it cannot read; such identifiers, and those
            // whose base parameter is not in the session, go to the generic factory instead.
            var parsedId = ParameterIdentifierParser.Parse(parameterIdentifier);
            if (parsedId == null)
            {
                return this.CreatePdaForActiveSession(parameterIdentifier);
            }

            var parameter = this.activeSession.GetParameterInSession(parsedId.ParameterIdentifier);
            if (parameter == null)
            {
                return this.CreatePdaForActiveSession(parameterIdentifier);
            }

            // A plain identifier resolves to the parameter itself, with no trend statistic.
            if (parsedId is ParsedRegularParameterIdentifier)
            {
                return this.CreatePda(parameter);
            }

            // A trend identifier carries a statistic; the PDA is built for the base parameter with
            // that statistic, and a null result falls through to the generic factory.
            var parsedTrendId = parsedId as ParsedTrendParameterIdentifier;
            if (parsedTrendId != null)
            {
                var trendPda = this.CreatePda(parameter, parsedTrendId.Statistic);
                if (trendPda != null)
                {
                    return trendPda;
                }
            }

            // Filter identifiers are passed whole to the function PDA provider, and a null result
            // falls through as well.
            var parsedFilterId = parsedId as ParsedFilterParameterIdentifier;
            if (parsedFilterId != null)
            {
                var filterPda = this.functionPdaProvider.CreateFilterPda(parameter, parsedFilterId);
                if (filterPda != null)
                {
                    return filterPda;
                }
            }

            // Reached for any other parsed kind, or when the trend or filter path returned null.
            return this.CreatePdaForActiveSession(parameterIdentifier);
        }

        public ParameterDataAccessBase CreatePda(string parameterIdentifier, IReadOnlyList<uint> channelIds)
        {
            // A missing parameter throws through ValidateForNull. A parameter that is not a
            // Parameter becomes null through the as-cast, and ValidateChannels then throws
            // ArgumentNullException.
            var parameter = this.activeSession.GetParameterInSession(parameterIdentifier);
            ValidationHelper.ValidateForNull(parameter, "Parameter " + parameterIdentifier + " does not exist in this session.");

            return this.CreatePda(parameter as Parameter, channelIds);
        }

        public ParameterDataAccessBase CreatePda(ParameterBase parameter, StatisticOption trendStatisticOption = StatisticOption.None)
        {
            ValidationHelper.ValidateForNull(parameter, "parameter");

            ParameterDataAccessBase pda;

            // Data-source and scalar PDAs are built here with an empty channel-id list, unlike the
            // overload that takes channel ids and validates and records them.
            switch (parameter.ParameterType)
            {
                case ParameterType.DataSource:
                    pda = this.CreatePdaForParameter(parameter as Parameter, new List<uint>(), trendStatisticOption);
                    break;
                case ParameterType.Scalar:
                    pda = this.CreatePdaForScalarParameter(parameter as ScalarParameter, new List<uint>(), trendStatisticOption);
                    break;
                case ParameterType.Virtual:
                    // Returns null if the virtual parameter cannot be built; see
                    // CreatePdaForVirtualParameter.
                    pda = this.CreatePdaForVirtualParameter(parameter as VirtualParameter, trendStatisticOption);
                    break;
                case ParameterType.Function:
                    {
                        var functionParameter = parameter as FunctionParameter;
                        pda = this.CreatePdaForFunctionParameter(functionParameter, trendStatisticOption);

                        if (pda != null)
                        {
                            // Only a non-null function PDA is registered with the tracker, keyed
                            // by the session key and the function parameter.
                            this.parameterDataAccessObjectsTracker.Associate(this.activeSession.Key, functionParameter, pda);
                        }

                        break;
                    }
                default:
                    // Any other parameter type yields null rather than an exception.
                    pda = null;
                    break;
            }

            return pda;
        }

        /// <summary>
        ///     Creates a Parameter data access object for the Session and Paramterer specified.  When calling this method the
        ///     underlying Data Provider is configured to subsample on the specified channel IDs.
        ///     The channel ID specified should be consistent with the channel id of the underlying channel in disk storage. Identifying
        ///     channel does not factor in renaming of channels in SQLRace. For plugins they need to return the actual channel id, not
        ///     the renamed channel id.
        /// </summary>
        /// <param name="parameter">The parameter for which the data is required.</param>
        /// <param name="channelIds"> The channels from which data is required.</param>
        /// <returns>A PDA instance for the Session Id and Paramater specified.</returns>
        public ParameterDataAccessBase CreatePda(Parameter parameter, IReadOnlyList<uint> channelIds)
        {
            // Throws before any PDA is built when the parameter is null, the list is null or
            // empty, or an id does not belong to the parameter.
            ValidateChannels(parameter, channelIds);

            var pda = this.CreatePdaForParameter(parameter, channelIds);

            //Set the UseSubSampledChannels flag to false to prevent changing the Data Accesh to load all the channels
            pda.UseSubSampledChannels = false;

            //Initially set the parameter to reference the channelIds that were specified
            pda.UserSpecifiedChannels = channelIds;

            return pda;
        }

        private ParameterDataAccessBase CreatePdaForActiveSession(string parameterIdentifier)
        {
            // Fallback path: the singleton factory is given the active session and the raw
            // identifier string.
            return PdaFactory.Instance.CreatePda(this.activeSession, parameterIdentifier);
        }

        /// <summary>
        /// Invalidates the PDA instances created from a functionParameter
        /// </summary>
        public void InvalidateAllPreviouslyRequestedDataFor(IFunctionParameter functionParameter)
        {
            this.functionPdaProvider.InvalidateDataAccess(functionParameter);
        }

        /// <summary>
        /// RecreateSourceDataContextsInAllPdasFor refreshes the underlying source data context that has been used in the PDAs to create another source data context based on the latest function code.
        /// </summary>
        public void RecreateSourceDataContextsInAllPdasFor(IFunctionParameter functionParameter)
        {
            this.functionPdaProvider.RecreateDataAccess(functionParameter);
        }

        /// <summary>
        ///     Monitors the coverage cursor passing from one lap to the next
        /// </summary>
        /// <param name="coverageCursor">cursor position in session timebase</param>
        public void SetCoverageCursor(long coverageCursor)
        {
            // Lap statistics run only when background statistics processing is enabled.
            if (!this.enableBackgroundStatisticsProcessing)
            {
                return;
            }

            // The old position is kept so both lap events can report the span the cursor moved
            // over.
            var previousCursorPosition = this.coverageCursorPosition;

            this.coverageCursorPosition = coverageCursor;

            // Example: laps start at 100, 200 and 300. Moving the cursor from 250 to 280 keeps the
            // lap start at 200, so the method returns. Moving it from 280 to 310 gives previous
            // 200 and new 300, so statistics run over TimeRange(200, 300).
            var newLapStartTime = this.GetCurrentLapStartTime(coverageCursor);
            var previousLapStartTime = this.currentLapStartTime;
            this.currentLapStartTime = newLapStartTime;

            // First pass, or the coverage cursor hasn't passed the start of the next lap
            if (previousLapStartTime == -1L || previousLapStartTime == newLapStartTime)
            {
                // Nothing to do
                return;
            }

            // Works on a snapshot taken under the lock, so the loop neither holds the lock nor
            // sees PDAs registered while it runs.
            var pdasWithStats = this.GetPdasWithStatsStores();
            Log.Debug("Coverage cursor passed lap marker");
            var timeToCalculateStatistics = new Stopwatch();
            timeToCalculateStatistics.Start();

            var lapTimeRange = new TimeRange(previousLapStartTime, this.currentLapStartTime);
            pdasWithStats.ForEach(delegate (ParameterDataAccess pda)
            {
                // Each registered PDA computes min, max, mean, standard deviation and delta over
                // the finished lap's range.
                pda.InternalGetLapStatistics(lapTimeRange, false, StatisticOption.Min | StatisticOption.Max | StatisticOption.Mean | StatisticOption.StandardDeviation | StatisticOption.Delta, null);
            });

            // The elapsed milliseconds cover the whole statistics loop. The completed event is
            // published now, while the persisted event is queued and measures its own duration.
            timeToCalculateStatistics.Stop();
            this.RaiseLapStatisticsCompletedEvent(lapTimeRange, previousCursorPosition, coverageCursor, timeToCalculateStatistics.ElapsedMilliseconds);
            this.RaiseDelayedLapStatisticsPersistedEvent(lapTimeRange, previousCursorPosition, coverageCursor);
        }

        internal ParameterDataAccessBase CreatePdaForFunctionParameter(FunctionParameter functionParameter, StatisticOption trendStatisticOption = StatisticOption.None)
        {
            return this.functionPdaProvider.CreatePda(functionParameter, trendStatisticOption);
        }

        internal ParameterDataAccessBase CreatePdaForParameter(Parameter parameter, IReadOnlyList<uint> channelIds, StatisticOption trendStatisticOption = StatisticOption.None)
        {
            // Conversions are looked up by name. Only an exact FormulaConversion (not a subclass)
            // is replaced by the copy from CreateCopy, so this PDA does not use the session's
            // instance; other conversions are used as they are.
            var conversion = this.activeSession.UniqueConversions[parameter.ConversionFunctionName];
            if (conversion.GetType() == typeof(FormulaConversion))
            {
                conversion = conversion.CreateCopy();
            }

            ChannelSelector channelSelector;
            IDataProcessorPipelineBuilder pipelineBuilder;
            var fsc = this.activeSession.SessionContext as FileSessionContext;
            // File sessions with parameters not held in memory read through an immediate data
            // processor created from the file path and parameter identifier, and their selector is
            // flagged as storing data outside SQLRace. Every other case uses the plain pipeline
            // over the channel reader.
            if (fsc != null && parameter.InMemory == false)
            {
                channelSelector = this.CreateChannelSelector(parameter.Channels, channelIds, true);
                var immediateDataProcessor = this.immediateDataProviderFactory.Create(fsc.FilePath, parameter.Identifier);
                pipelineBuilder = new ImmediateDataProcessorPipelineBuilder(this.channelDataReader, immediateDataProcessor);
            }
            else
            {
                channelSelector = this.CreateChannelSelector(parameter.Channels, channelIds);
                pipelineBuilder = new DataProcessorPipelineBuilder(this.channelDataReader);
            }

            var sourceDataContext = new SourceDataContext(channelDataReader, channelSelector, pipelineBuilder);
            // Data-source PDAs use the regular execution timing counters and pass the trend option
            // to the factory.
            return this.parameterPdaFactory.CreatePdaForParameter(parameter, sourceDataContext, conversion, this.pdaExecutionTimingsCounters, trendStatisticOption);
        }

        internal ParameterDataAccessBase CreatePdaForScalarParameter(ScalarParameter parameter, IReadOnlyList<uint> channelIds, StatisticOption trendStatisticOption)
        {
            // Follows the same file or in-memory split as CreatePdaForParameter, but it never
            // copies the conversion. The in-memory branch uses the scalar pipeline builder, and
            // the context is a ScalarParameterSourceDataContext.
            var conversion = this.activeSession.UniqueConversions[parameter.ConversionFunctionName];
            ChannelSelector channelSelector;
            IDataProcessorPipelineBuilder pipelineBuilder;

            var fsc = this.activeSession.SessionContext as FileSessionContext;
            if (fsc != null && !parameter.InMemory)
            {
                channelSelector = this.CreateChannelSelector(parameter.Channels, channelIds, true);
                var immediateDataProcessor = this.immediateDataProviderFactory.Create(fsc.FilePath, parameter.Identifier);
                pipelineBuilder = new ImmediateDataProcessorPipelineBuilder(this.channelDataReader, immediateDataProcessor);
            }
            else
            {
                channelSelector = this.CreateChannelSelector(parameter.Channels, channelIds);
                pipelineBuilder = new ScalarDataProcessorPipelineBuilder(this.channelDataReader);
            }

            var sourceDataContext = new ScalarParameterSourceDataContext(this.channelDataReader, channelSelector, pipelineBuilder);
            return this.parameterPdaFactory.CreatePdaForParameter(parameter, sourceDataContext, conversion, this.pdaExecutionTimingsCounters, trendStatisticOption);
        }

        internal ParameterDataAccessBase CreatePdaForVirtualParameter(VirtualParameter parameter, StatisticOption trendStatisticOption)
        {
            try
            {
                VirtualParameterInfo parameterInfo;
                // The session's application group names are passed as an immutable list; a failed
                // build or a null info makes the method return null.
                if (!VirtualParameterInfoFactory.TryCreateInfo(this.activeSession, parameter.Identifier, parameter.FunctionCode, parameter.LanguageType, 
                    ImmutableList.Create(this.activeSession.ApplicationGroupNames.ToArray()), out parameterInfo) || parameterInfo == null)
                {
                    return null;
                }

                // The pipeline builder and the source context both take the function text, the
                // compiled function and the source PDAs from the same info object.
                var pipelineBuilder = new VirtualParameterPipelineBuilder(parameter.Identifier, parameterInfo.FunctionText, this.channelDataReader, this.activeSession, parameterInfo.CompiledFunction, parameterInfo.SourcePdas, this.sampleArrayFactory);
                var sourceDataContext = new VirtualSourceDataContext(parameter.Identifier, parameterInfo.FunctionText, this.activeSession, parameterInfo.CompiledFunction, parameterInfo.SourcePdas, pipelineBuilder);

                ConversionBase conversion;
                // If the conversion name is unknown to the session, a simple one-to-one conversion
                // named "1to1" with a Decimal(3, 2) format is used instead.
                if (!this.activeSession.UniqueConversions.TryGetValue(parameter.ConversionFunctionName, out conversion))
                {
                    conversion = RationalConversion.CreateSimple1To1Conversion("1to1", string.Empty, Format.Decimal(3, 2));
                }

                // Virtual PDAs use their own execution timing counters, separate from the ones for
                // data-source and scalar PDAs.
                return this.parameterPdaFactory.CreatePdaForParameter(parameter, sourceDataContext, conversion, this.virtualPdaExecutionTimingsCounters, trendStatisticOption);
            }
            catch (Exception ex)
            {
                // Any exception during the build is logged with the parameter identifier and is
                // not rethrown, so the caller gets null.
                Log.Error(ex, "Error creating PDA for Virtual Parameter:[{0}]", parameter.Identifier);
            }

            return null;
        }

        private void ConfigureForStatsProcessing(string parameterIdentifier, ParameterDataAccess pda)
        {
            if (!this.enableBackgroundStatisticsProcessing)
            {
                return;
            }

            // The unlocked check skips the lock for identifiers already registered. The check
            // inside the lock stops two threads from both attaching a store for the same
            // identifier.
            if (this.pdasWithStatsStores.ContainsKey(parameterIdentifier))
            {
                return;
            }

            lock (this.locker)
            {
                if (this.pdasWithStatsStores.ContainsKey(parameterIdentifier))
                {
                    return;
                }

                // The store is attached before the PDA is added to the map, so a snapshot never
                // contains a PDA without a store.
                pda.StatisticsStore = new StatisticsStore(this.statisticsRepository, parameterIdentifier);
                this.pdasWithStatsStores[parameterIdentifier] = pda;
            }
        }

        /// <summary>
        ///     Creates a channel selector based on the arguments specified.
        /// </summary>
        /// <param name="channels">The channels to create the selector for.</param>
        /// <param name="channelIds">Channel IDs to create the selector for.</param>
        private ChannelSelector CreateChannelSelector(IReadOnlyList<IChannel> channels, IReadOnlyList<uint> channelIds, bool dataStoredOutsideSQLRace = false)
        {
            // The lambda reads the channelDataReader field each time it is invoked, not when the
            // selector is built; channelIds and the outside-storage flag are passed on as given.
            return new ChannelSelector(() => this.channelDataReader.GetChannels(channels), channelIds, dataStoredOutsideSQLRace);
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing. The first call clears the statistics map, disposes the
            // queue and drops the session, after which CreatePda(string) returns null.
            if (this.Disposed)
            {
                return;
            }

            this.Disposed = true;
            if (disposing)
            {
                this.pdasWithStatsStores.Clear();
                this.backgroundProcessor.SafeDispose();
                this.activeSession = null;
            }
        }

        private Lap GetCompletedLapContainingTimestamp(long cursorPosition)
        {
            // Picks the last lap, in collection order, whose time range has a value and contains
            // the position; null here is reported as lap number 0 in the events.
            return this.activeSession.LapCollection.Where(lap => lap.TimeRange.HasValue && lap.TimeRange.Value.Contains(cursorPosition)).LastOrDefault();
        }

        private long GetCurrentLapStartTime(long cursorPosition)
        {
            // Laps are ordered by start time and the last one starting at or before the cursor
            // wins. With starts 100, 200 and 300 and a cursor at 250, the result is 200; a cursor
            // at 50 gives -1.
            var lap = this.activeSession.LapCollection.OrderBy(lap => lap.StartTime).Where(lap => lap.StartTime <= cursorPosition).LastOrDefault();
            return lap != null ? lap.StartTime : -1L;
        }

        private List<ParameterDataAccess> GetPdasWithStatsStores()
        {
            lock (this.locker)
            {
                // The copy is taken under the lock so callers can iterate it while other threads
                // register PDAs.
                return this.pdasWithStatsStores.Values.ToList();
            }
        }

        private static long GetPersistenceDurationInMilliseconds(long startTime, long endTime)
        {
            // The inputs are DateTime ticks of 100 ns each; for example, 25,000,000 ticks becomes
            // 2500 ms.
            var ts = new TimeSpan(endTime - startTime);
            return Convert.ToInt64(ts.TotalMilliseconds);
        }

        private void RaiseDelayedLapStatisticsPersistedEvent(TimeRange lapTimeRange, long previousCursorPosition, long currentCursorPosition)
        {
            if (this.backgroundProcessor == null)
            {
                return;
            }

            // The time is captured before queueing, so the reported persistence duration includes
            // the time the action waits in the queue.
            var currentTime = SystemTime.Now.Ticks;
            var action = new Action(() =>
            {
                this.RaiseLapStatisticsPersistedEvent(lapTimeRange, previousCursorPosition, currentCursorPosition, currentTime);
            });

            this.backgroundProcessor.EnqueueItem(action);
        }

        private void RaiseLapStatisticsCompletedEvent(TimeRange lapTimeRange, long previousCursorPosition, long currentCursorPosition, long timeToCalculateStatistics)
        {
            var lap = this.GetCompletedLapContainingTimestamp(lapTimeRange.StartTime);
            // Reports the lap number, or 0 when no lap contains the lap range's start, along with
            // the statistics calculation time in milliseconds.
            this.eventAggregator.GetEvent<LapStatisticsPersistedEvent<LapStatisticsEventArgs>>().Publish(new LapStatisticsEventArgs(this.activeSession.Key, previousCursorPosition, currentCursorPosition, lapTimeRange, lap == null ? (short)0 : lap.Number, timeToCalculateStatistics));
        }

        private void RaiseLapStatisticsPersistedEvent(TimeRange lapTimeRange, long previousCursorPosition, long cursorPosition, long timePersistenceStarted)
        {
            var lap = this.GetCompletedLapContainingTimestamp(lapTimeRange.StartTime);
            // The duration runs from the time captured at enqueue to the time of publishing,
            // converted to milliseconds.
            this.eventAggregator.GetEvent<LapStatisticsPersistedEvent<LapStatisticsEventArgs>>().Publish(new LapStatisticsEventArgs(this.activeSession.Key, previousCursorPosition, cursorPosition, lapTimeRange, lap != null ? lap.Number : (short)0, GetPersistenceDurationInMilliseconds(timePersistenceStarted, SystemTime.Now.Ticks)));
        }

        /// <summary>
        ///     Validates the channels specified to ensure they exist in the parameter.
        /// </summary>
        /// <param name="parameter">The Parameter to validate the channels from.</param>
        /// <param name="channelIds">The Channels to verify are contained in the parameter.</param>
        private static void ValidateChannels(Parameter parameter, IReadOnlyList<uint> channelIds)
        {
            // Validate parameters and channels
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            ValidationHelper.ValidateCollectionForNullOrEmpty(channelIds, "Channels collection cannot be empty");

            // Example: if the parameter has channels {1, 2, 3} and the request is {2, 5}, Except
            // leaves {5}, so this throws.
            if (channelIds.Except(parameter.ChannelIds).Any())
            {
                throw new ArgumentException("Parameter does not contain list of channels supplied");
            }
        }
    }
}
