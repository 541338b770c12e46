/*
 * Hands out sequential channel IDs from zero, and ResetId starts the sequence over at zero.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    internal class ChannelIdCounter : IChannelIdCounter
    {
        private uint nextAvailableKey;

        public void ResetId()
        {
            nextAvailableKey = 0;
        }

        public uint GetNextId()
        {
            // Post-increment returns the current value, so the first call yields 0 and the next 1.
            return nextAvailableKey++;
        }
    }
}
