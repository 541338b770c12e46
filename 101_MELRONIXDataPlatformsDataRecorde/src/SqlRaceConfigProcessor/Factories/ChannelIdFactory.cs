/*
 * Supplies channel IDs by delegating to the injected counter, so factories sharing one counter
 * instance draw from a single sequence.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    internal class ChannelIdFactory : IChannelIdFactory
    {
        private readonly IChannelIdCounter channelIdCounter;

        public ChannelIdFactory(IChannelIdCounter channelIdCounter)
        {
            this.channelIdCounter = channelIdCounter;
        }

        public uint GenerateUniqueChannelId()
        {
            // IDs repeat once the counter is reset, since it restarts from zero.
            return channelIdCounter.GetNextId();
        }
    }
}
