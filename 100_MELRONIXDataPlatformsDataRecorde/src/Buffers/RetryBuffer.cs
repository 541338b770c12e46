/*
 * Collects packets under one lock and drains them in a single step, so each added packet is
 * returned by at most one GetRetryPackets call.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions.Buffers;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Buffers
{
    public sealed class RetryBuffer<T> : IRetryBuffer<T>
    {
        private readonly List<T> retryPacketList = new List<T>();
        private readonly object retryBufferLock = new object();

        /// <summary>
        /// Discards any pending packets without returning them.
        /// </summary>
        public void Dispose()
        {
            lock (retryBufferLock)
            {
                retryPacketList.Clear();
            }
        }

        public void AddPacket(T packet)
        {
            lock (retryBufferLock)
            {
                retryPacketList.Add(packet);
            }
        }

        public IReadOnlyList<T> GetRetryPackets()
        {
            lock (retryBufferLock)
            {
                // The copy and the clear happen under the same lock, so a packet added
                // concurrently lands either in this batch or in the next one.
                List<T> requeueList = new List<T>(retryPacketList);
                retryPacketList.Clear();
                return requeueList;
            }
        }
    }
}
