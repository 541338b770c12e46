using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The session's data: writing channel data through the channel data writer, the session's
    /// time range, and reading through parameter data access objects made by the PDA controller.
    /// </summary>
    public partial class Session
    {
        private readonly object dataSync = new object();
        private IPdaController pdaController;
        private long startTime;
        private long endTime;
        private bool telemetryDataStreamStarted;

        /// <summary>
        /// The readers and writers of the session's channel data; set when the data store is built.
        /// </summary>
        internal ISessionChannelContext SessionChannelContext { get; private set; }

        internal DistributionProvider DistributionProvider { get; set; }

        internal IChannelDataWriter ChannelDataWriter => SessionChannelContext?.PrimaryChannelDataWriter;

        internal IMutableChannelDataReader ChannelDataReader => SessionChannelContext?.PrimaryChannelDataReader;

        #region Data store

        /// <summary>
        /// Builds the data store of a new session (nothing stored yet).
        /// </summary>
        internal void BuildChannelDataStore(ConnectionContextBase connectionContextForStore)
        {
            var builder = ServiceLocator.GetInstance<ChannelDataStoreBuilder>();
            SetChannelContext(builder.BuildChannelDataStore(connectionContextForStore, this));
        }

        /// <summary>
        /// Builds the data store of a stored session from what is stored.
        /// </summary>
        internal void RebuildChannelDataStore()
        {
            var builder = ServiceLocator.GetInstance<ChannelDataStoreBuilder>();
            SetChannelContext(builder.RebuildChannelDataStore(this));
        }

        /// <summary>
        /// Builds the data store of a mounted session: channel data is read from the mount's pages.
        /// </summary>
        internal void BuildMountedChannelDataStore(MountedSessions.MountedSession mountedSession)
        {
            var builder = ServiceLocator.GetInstance<ChannelDataStoreBuilder>();
            SetChannelContext(builder.BuildFromMountedReader(this, new MountedChannelDataReader(SessionContext, mountedSession)));
        }

        private void SetChannelContext(ISessionChannelContext channelContext)
        {
            SessionChannelContext = channelContext;

            foreach (var channel in UniqueChannels.Values)
            {
                if (channel.InMemory)
                {
                    channelContext.AddFunctionChannel(channel);
                }
                else
                {
                    channelContext.AddChannel(channel);
                }
            }

            if (channelContext.PrimaryChannelDataWriter != null)
            {
                channelContext.PrimaryChannelDataWriter.OnAddChannelDataError += HandleAddChannelDataError;
                channelContext.PrimaryChannelDataWriter.OnSessionStartTimeChanged += HandleSessionStartTimeChanged;
            }

            if (pdaController != null)
            {
                var metricsService = ServiceLocator.GetInstance<IMetricsService2>();
                pdaController.ConfigureSession(this, CreatePdaCounters(), new PdaExecutionTimingsCounters(metricsService, Identifier), new VirtualPdaExecutionTimingsCounters(metricsService, Identifier));
            }
        }

        private void ResolvePdaController()
        {
            pdaController = ServiceLocator.GetInstance<IPdaController>(SessionContext);
        }

        private PdaCounters CreatePdaCounters()
        {
            return new PdaCounters(Identifier);
        }

        private void HandleAddChannelDataError(object sender, AddChannelDataErrorEventArgs e)
        {
            OnAddChannelDataError?.Invoke(this, e);
        }

        private void HandleSessionStartTimeChanged(object sender, SessionStartTimeChangedEventArgs e)
        {
            lock (dataSync)
            {
                startTime = e.StartTime;
            }

            SessionStartTimeChanged?.Invoke(this, e);
        }

        private void DisposeData()
        {
            var channelContext = SessionChannelContext;
            if (channelContext?.PrimaryChannelDataWriter != null)
            {
                channelContext.PrimaryChannelDataWriter.OnAddChannelDataError -= HandleAddChannelDataError;
                channelContext.PrimaryChannelDataWriter.OnSessionStartTimeChanged -= HandleSessionStartTimeChanged;
            }

            pdaController?.Dispose();
            channelContext?.Dispose();
        }

        #endregion

        #region Time

        public override long StartTime
        {
            get
            {
                var range = ChannelDataWriter?.GetSessionTimeRange();
                lock (dataSync)
                {
                    return range.HasValue && (startTime == 0 || range.Value.StartTime < startTime) ? range.Value.StartTime : startTime;
                }
            }
        }

        public override long EndTime
        {
            get
            {
                var range = ChannelDataWriter?.GetSessionTimeRange();
                lock (dataSync)
                {
                    return range.HasValue && range.Value.EndTime > endTime ? range.Value.EndTime : endTime;
                }
            }
        }

        /// <summary>
        /// The end time as the data gives it, for laps whose end is the session's end.
        /// </summary>
        internal long EndTimeInternal => EndTime;

        public override bool IsStartTimeValid => StartTime > 0;

        public override bool TelemetryDataStreamStarted => telemetryDataStreamStarted;

        public override void SetStartTime(long startTime)
        {
            lock (dataSync)
            {
                this.startTime = startTime;
            }

            ChannelDataWriter?.UpdateSessionTimestamps(startTime, EndTime);
        }

        public override void SetEndTime(long endTime)
        {
            lock (dataSync)
            {
                this.endTime = endTime;
            }

            ChannelDataWriter?.UpdateSessionTimestamps(StartTime, endTime);
            LapCollectionInternal?.UpdateLastLapEndTime(endTime);
        }

        /// <summary>
        /// Moves the point up to which data is known to be complete; readers of live data use it.
        /// </summary>
        public override void SetCoverageCursor(long timestamp)
        {
            CoverageCursor = timestamp;
            ChannelDataReader?.SetCoverageCursor(timestamp);
        }

        internal void FlushSessionTimestamps()
        {
            ChannelDataWriter?.FlushSessionTimestamps();
        }

        #endregion

        #region Writing

        public override void AddChannelData(uint channelId, long timestamp, int count, byte[] data)
        {
            AddChannelData(channelId, timestamp, count, data, true);
        }

        /// <summary>
        /// Adds samples of a periodic channel: count samples from timestamp, one channel interval
        /// apart.
        /// </summary>
        public override void AddChannelData(uint channelId, long timestamp, int count, byte[] data, bool notifiyClient)
        {
            ThrowIfDisposed();
            WriterFor(channelId).AddPeriodicData(channelId, timestamp, count, data, notifiyClient);
            DataAdded(notifiyClient);
        }

        public override void AddRowData(long timestamp, IList<uint> channelIds, byte[] data)
        {
            AddRowData(timestamp, channelIds, data, true);
        }

        /// <summary>
        /// Adds one row: one sample for each channel, laid out in the order of channelIds. Error
        /// channels among them are checked for errors.
        /// </summary>
        public override void AddRowData(long timestamp, IList<uint> channelIds, byte[] data, bool notifyClient)
        {
            ThrowIfDisposed();
            var channelList = channelIds as IReadOnlyList<uint> ?? channelIds.ToList();
            WriterFor(channelList.Count > 0 ? channelList[0] : 0).AddRowData(timestamp, channelList, data, notifyClient);
            errorProcessor?.CalculateError(timestamp, channelIds, data);
            DataAdded(notifyClient);
        }

        public override void AddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes, bool notifyClient)
        {
            ThrowIfDisposed();
            WriterFor(channelId).AddRowData(channelId, timestamps, data, channelSizeInBytes, notifyClient);
            DataAdded(notifyClient);
        }

        public override void AddScalarData(uint channelId, byte[] data)
        {
            ThrowIfDisposed();
            WriterFor(channelId).AddScalarData(channelId, data);
            DataAdded(true);
        }

        public override void AddSynchroChannelData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data)
        {
            ThrowIfDisposed();
            WriterFor(channelId).AddSynchroData(timestamp, channelId, sequenceNumber, deltaScale, data);
            DataAdded(true);
        }

        /// <summary>
        /// Drops the rows held for a row channel.
        /// </summary>
        public override void ResetRowData(uint channelId)
        {
            WriterFor(channelId).ResetRowData(channelId);
        }

        /// <summary>
        /// In-memory (function) channels are written locally, all others through the primary
        /// writer.
        /// </summary>
        private IChannelDataWriter WriterFor(uint channelId)
        {
            var channelContext = SessionChannelContext ?? throw new InvalidOperationException($"Session {Key} has no data store");
            IChannel channel;
            lock (configurationSync)
            {
                channels.TryGetValue(channelId, out channel);
            }

            return channel != null && channel.InMemory && channelContext.LocalChannelDataWriter != null
                ? channelContext.LocalChannelDataWriter
                : channelContext.PrimaryChannelDataWriter;
        }

        private void DataAdded(bool notifyClient)
        {
            if (!telemetryDataStreamStarted)
            {
                telemetryDataStreamStarted = true;
                TelemetryStarted?.Invoke(this, EventArgs.Empty);
            }

            if (notifyClient)
            {
                NewDataArrived?.Invoke(this, new SessionEventArgs(SessionEventType.NewDataArrived, Key));
            }
        }

        /// <summary>
        /// Writes everything the session holds in memory to its store.
        /// </summary>
        public override void Flush()
        {
            if (SessionChannelContext == null)
            {
                return;
            }

            ChannelDataWriter?.FlushAndRetain().GetAwaiter().GetResult();
            ChannelDataWriter?.FlushSessionTimestamps();
        }

        #endregion

        #region Reading

        public override ParameterDataAccessBase CreateParameterDataAccess(string parameterIdentifier)
        {
            ThrowIfDisposed();
            var pda = PdaController.CreatePda(parameterIdentifier);
            if (pda == null)
            {
                throw new KeyNotFoundException($"Parameter {parameterIdentifier} is not in session {Identifier}");
            }

            return pda;
        }

        /// <summary>
        /// A parameter data access limited to the given channels of the parameter.
        /// </summary>
        public override ParameterDataAccessBase CreateParameterDataAccess(string parameterIdentifier, IList<uint> channelIds)
        {
            ThrowIfDisposed();
            var pda = PdaController.CreatePda(parameterIdentifier, channelIds as IReadOnlyList<uint> ?? channelIds.ToList());
            if (pda == null)
            {
                throw new KeyNotFoundException($"Parameter {parameterIdentifier} is not in session {Identifier}");
            }

            return pda;
        }

        internal bool TryCreateParameterDataAccess(string parameterIdentifier, out ParameterDataAccessBase parameterDataAccess)
        {
            parameterDataAccess = Disposed ? null : PdaController.CreatePda(parameterIdentifier);
            return parameterDataAccess != null;
        }

        /// <summary>
        /// Reads a session constant as a parameter: its value at every time.
        /// </summary>
        public override ParameterDataAccessBase CreateConstantParameterDataAccess(string constantName)
        {
            ThrowIfDisposed();
            if (Constants == null || Constants.All(x => x.Name != constantName))
            {
                throw new KeyNotFoundException($"Constant {constantName} is not in session {Identifier}");
            }

            return new ConstantParameterDataAccess(this, constantName, ServiceLocator.GetInstance<IParameterValueObjectPool>());
        }

        private IPdaController PdaController => pdaController ?? throw new InvalidOperationException($"Session {Key} has no parameter data access controller");

        /// <summary>
        /// Asks every parameter that can be recalculated to do so.
        /// </summary>
        public override void RecalculateParameters()
        {
            foreach (var parameter in Parameters.Where(x => x.CanRecalculate))
            {
                parameter.Recalculate();
            }
        }

        /// <summary>
        /// Throws away what has been worked out for a function's output so that it is worked out
        /// again from its source.
        /// </summary>
        internal override void RecalculateFunction(IFunctionObject function, IFunctionParameter source)
        {
            PdaController.InvalidateAllPreviouslyRequestedDataFor(source);
            PdaController.RecreateSourceDataContextsInAllPdasFor(source);
        }

        /// <summary>
        /// Removes a filter parameter (a parameter with a filter suffix) from the session.
        /// </summary>
        public override void RemoveFilter(string filterParameterId)
        {
            lock (configurationSync)
            {
                parameters.Remove(filterParameterId);
            }

            FunctionParametersRemoved?.Invoke(this, new SessionEventArgs(SessionEventType.FunctionParametersRemoved, Key));
        }

        /// <summary>
        /// Fills a distance table with the samples of the parameter it maps through.
        /// </summary>
        internal void StartDistanceController(IMapper mapper, string parameterName)
        {
            if (!(mapper is IDistanceTable distanceTable) || string.IsNullOrEmpty(parameterName) || !ContainsParameterInSession(parameterName))
            {
                return;
            }

            using var pda = CreateParameterDataAccess(parameterName);
            var values = pda.GetSamplesBetween(StartTime, EndTime, int.MaxValue / 16);
            distanceTable.AddData(values.SampleCount, values.Data, values.Timestamp);
        }

        #endregion
    }
}
