/*
 * Sends a session's channel data to a remote server as one-way messages and keeps a cached copy of
 * the session's time range. The constructor starts a long-running background task that polls the
 * server for that range every 200 ms while the session is live. The task stores each reply under a
 * lock that GetSessionTimeRange also takes. The Add methods wrap their arguments with the session
 * key in a message and call SendMessage without waiting for a reply; several timestamp and flush
 * operations are empty. Dispose cancels the poll, waits a bounded time for it, and then closes the
 * channel.
 */
namespace PRIDETIX.SqlRace.Domain.Remoting
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Common;
    using Domain.Exceptions;
    using Domain.Infrastructure.DataProviders;
    using Domain.Infrastructure.Performance;
    using Domain.Infrastructure.SubSampledData;
    using Domain.Remoting.Messages;
    using Domain.Serialization;
    using Enumerators;

    /// <summary>
    /// A channel data writer that stores its data in a remote SqlRace server
    /// </summary>
    internal class RemoteChannelDataWriter : RemoteRepositoryBase, IChannelDataWriter
    {
        /// <summary>
        /// Milliseconds between polls. The wait uses the cancellation handle, so Dispose interrupts
        /// it at once instead of waiting out the interval.
        /// </summary>
        private const int FetchLoopUpdateInterval = 200;
        /// <summary>
        /// Upper bound in milliseconds on how long Dispose blocks for the poll task. If a request
        /// is still in flight after this, Dispose carries on anyway.
        /// </summary>
        private const int FetchLoopTaskShutdownWait = 8000;

        private readonly CancellationTokenSource fetchLoopCancellation = new CancellationTokenSource();
        private readonly object timeRangeLockObj = new object();
        private readonly Session session;
        private readonly Task fetchLoopTask;
        /// <summary>
        /// Null until the first successful reply arrives; afterwards it holds the latest range
        /// received.
        /// </summary>
        private TimeRange? timeRange;

        public RemoteChannelDataWriter(Session session, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
            : base(session.SessionContext, remoteConnectionManager, clientMessagingCounters)
        {
            this.session = session;
            // session is assigned before the task starts because the loop reads session.State and
            // session.Key straight away. LongRunning is used because the loop blocks on waits for
            // the writer's whole lifetime.
            fetchLoopTask = Task.Factory.StartNew(() => { SessionTimeRangeFetchLoop(fetchLoopCancellation.Token); }, TaskCreationOptions.LongRunning);
        }

        private void SessionTimeRangeFetchLoop(CancellationToken ct)
        {
            try
            {
                while (true)
                {
                    // The state is sampled before the request, so a session that has just left
                    // Live still gets one final fetch of its range before the loop exits.
                    var isNotLive = session.State != SessionState.Live;
                    try
                    {
                        var request = new SessionTimerangeRequestMessage(session.Key, session.ConnectionString);
                        // A null reply or one of another type leaves the previously cached range
                        // unchanged.
                        if (SendAndReceiveMessage(request) is TimerangeRequestMessageResponse response)
                        {
                            lock (timeRangeLockObj)
                            {
                                timeRange = response.TimeRange;
                            }
                        }
                    }
                    catch (SessionNotAvailableException ex)
                    {
                        Log.Error(ex, "RemoteChannelDataWriter:SessionTimeRangeFetchLoop exception");
                        // The session is gone, so the repository is notified and polling stops for
                        // good; the cached range keeps its last value.
                        session.SessionRepository.OnSessionNotAvailable(ex.SessionKey);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged and polling continues after the usual
                        // interval, unless the session was already not live.
                        Log.Error(ex, "RemoteChannelDataWriter:SessionTimeRangeFetchLoop exception");
                    }

                    if (isNotLive)
                        break;

                    // WaitOne returns true only when cancellation is signalled, which ends the
                    // loop; a timeout returns false and the loop polls again.
                    if (ct.WaitHandle.WaitOne(FetchLoopUpdateInterval))
                        break;
                }
            }
            finally
            {
                // Runs on every exit path, including an exception that escapes the inner handlers.
                Log.Debug($"Stopped updating start/end time for remote session {session.Key} in state {session.State}");
            }
        }

        /// <summary>
        /// Returns the cached value, which can be up to one poll interval stale, or null before the
        /// first reply.
        /// </summary>
        public TimeRange? GetSessionTimeRange()
        {
            lock (timeRangeLockObj)
            {
                return timeRange;
            }
        }

        public event EventHandler<SessionStartTimeChangedEventArgs> OnSessionStartTimeChanged;
        public event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

        public void AddPeriodicData(uint channelId, long sampleTimestamp, int sampleCount, byte[] data, bool notifyClient)
        {
            var channelData = new AddChannelDataMessage(session.Key, channelId, sampleTimestamp, sampleCount, data);

            SendMessage(channelData);
        }

        public void AddSubSampledData(uint channelId, long sampleTimeStamp, int sampleCount, MinimumMaximumMeanFloat[] data)
        {
            // NOP as not used in R_Display
        }

        public void AddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data)
        {
            var channelData = new AddSynchroDataMessage(session.Key, timestamp, channelId, sequenceNumber, deltaScale, data);

            SendMessage(channelData);
        }

        public void AddRowData(long timestamp, IReadOnlyList<uint> channels, byte[] data, bool notifyClient)
        {
            var channelData = new AddRowDataMessage(session.Key, session.ConnectionString, timestamp, channels, data);

            SendMessage(channelData);
        }

        /// <summary>
        /// Splits column data into one single-channel row per timestamp. For example, 3 timestamps
        /// with channelSizeInBytes 8 need at least 24 bytes: bytes 0–7 go with timestamps[0], 8–15
        /// with [1] and 16–23 with [2]. Any bytes past 24 are ignored, and each row goes out as its
        /// own message.
        /// </summary>
        public void AddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes, bool notifyClient)
        {
            var timestampCount = timestamps.Length;
            // Returns before data is inspected, so an empty timestamp array sends nothing whatever
            // data holds.
            if (timestampCount == 0)
                return;

            var dataLength = data.Length;
            var minDataLength = timestampCount * channelSizeInBytes;
            if (dataLength < minDataLength)
                throw new ArgumentException($"Expected row data length to be at least {minDataLength.ToString()}B in length but it was smaller at {dataLength.ToString()}B");

            // unpack row data into AddRowData calls
            var channels = new[] {channelId};
            for (var offset = 0; offset < timestampCount; ++offset)
            {
                var rowData = new byte[channelSizeInBytes];
                Buffer.BlockCopy(data, offset * channelSizeInBytes, rowData, 0, channelSizeInBytes);
                // Each row gets its own freshly allocated buffer. notifyClient is passed as false
                // on every per-row call.
                AddRowData(timestamps[offset], channels, rowData, false);
            }
        }

        public virtual void AddScalarData(uint channelId, byte[] data)
        {
            var channelData = new AddScalarDataMessage(session.Key, channelId, data);

            SendMessage(channelData);
        }

        public void AddChannelData(uint channelId, ChannelDataBlock channelDataBlock)
        {
            var channelData = new AddChannelDataBlockMessage(session.Key, channelId, channelDataBlock);

            SendMessage(channelData);
        }

        public void AddCanData(long timestamp, byte isReceived, ushort busId, uint canId, byte[] message)
        {
            throw new NotSupportedException();
        }

        public void UpdateSessionTimestamps(long startTimestamp, long endTimestamp)
        {
            // Not supported in cloud Version
        }

        public void UpdateChannelTimestamps(uint channelId, long startTimestamp, long endTimestamp)
        {
            // Not supported in cloud Version
        }

        /// <summary>
        /// Flushes pending sends on the base class's channel if one exists; the channel stays open.
        /// </summary>
        public void FlushAndRelease()
        {
            ClientChannel?.Flush();
        }

        /// <summary>
        /// Nothing is flushed; the returned task is already complete.
        /// </summary>
        public Task FlushAndRetain()
        {
            return Task.FromResult(true);
        }

        public void FlushSessionTimestamps()
        {
            // Not supported in cloud Version
        }

        /// <summary>
        /// Callers get null and must check for it before invoking the sink.
        /// </summary>
        public Action<long, byte[]> GetRowDataSink(IReadOnlyList<uint> channels)
        {
            // Not supported in cloud Version
            return null;
        }

        public void ResetRowData(uint channelId)
        {
            var rowDataReset = new ResetRowDataMessage(session.Key, session.ConnectionString, channelId);

            SendMessage(rowDataReset);
        }

        public void Dispose()
        {
            // Order matters: cancelling wakes the loop's WaitOne, and the token source is disposed
            // only after the bounded wait. The channel is closed last, so a final poll does not
            // run against a closed channel.
            fetchLoopCancellation.Cancel();
            fetchLoopTask.Wait(FetchLoopTaskShutdownWait);
            fetchLoopCancellation.Dispose();
            CloseChannel();
            GC.SuppressFinalize(this);
        }
    }
}
