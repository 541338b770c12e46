using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Repositories.CAN
{
    /// <summary>
    /// The CAN messages of a session, per bus in time order. They are kept in this process for the
    /// life of the session.
    /// </summary>
    internal sealed class CanDataStore : ICanDataRepository
    {
        private readonly object locker = new object();
        private readonly Dictionary<ushort, List<CanInstance>> messagesByBus = new Dictionary<ushort, List<CanInstance>>();

        public CanDataStore(Session session, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository)
        {
            // The messages live in this process only, so the session's storage is not used.
        }

        /// <summary>
        /// Adds the message to its bus; a message already held is not added again.
        /// </summary>
        public bool Add(ushort busId, CanInstance item)
        {
            lock (locker)
            {
                if (!messagesByBus.TryGetValue(busId, out var messages))
                {
                    messages = new List<CanInstance>();
                    messagesByBus[busId] = messages;
                }

                if (messages.Contains(item))
                {
                    return false;
                }

                var index = messages.FindLastIndex(message => message.Timestamp <= item.Timestamp) + 1;
                messages.Insert(index, item);
                return true;
            }
        }

        public IList<CanInstance> GetCanData(ushort busId, uint canId, long startTime, long endTime)
        {
            return GetCanData(busId, startTime, endTime).Where(message => message.CanId == canId).ToList();
        }

        public IList<CanInstance> GetCanData(ushort busId, long startTime, long endTime)
        {
            lock (locker)
            {
                return messagesByBus.TryGetValue(busId, out var messages)
                    ? messages.Where(message => message.Timestamp >= startTime && message.Timestamp <= endTime).ToList()
                    : new List<CanInstance>();
            }
        }

        public IList<CanInstance> GetCanData(long startTime, long endTime)
        {
            lock (locker)
            {
                return messagesByBus.Values.SelectMany(messages => messages)
                    .Where(message => message.Timestamp >= startTime && message.Timestamp <= endTime)
                    .OrderBy(message => message.Timestamp)
                    .ToList();
            }
        }

        /// <summary>
        /// Up to numberOfSamples messages of the bus from startTime on, or back from it.
        /// </summary>
        public IList<CanInstance> GetCanDataSamples(ushort busId, long startTime, int numberOfSamples = 1, StepDirection direction = StepDirection.Forward)
        {
            lock (locker)
            {
                if (!messagesByBus.TryGetValue(busId, out var messages))
                {
                    return new List<CanInstance>();
                }

                return direction == StepDirection.Forward
                    ? messages.Where(message => message.Timestamp >= startTime).Take(numberOfSamples).ToList()
                    : messages.Where(message => message.Timestamp <= startTime).Reverse().Take(numberOfSamples).ToList();
            }
        }

        public void Remove(CanInstance item)
        {
            lock (locker)
            {
                if (messagesByBus.TryGetValue(item.BusId, out var messages))
                {
                    messages.Remove(item);
                }
            }
        }

        public void Dispose()
        {
            lock (locker)
            {
                messagesByBus.Clear();
            }
        }
    }
}
