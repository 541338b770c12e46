/*
 * A counter that yields uint channel ids, with ResetId to start over.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IChannelIdCounter
    {
        void ResetId();
        uint GetNextId();
    }
}
