/*
 * Produces one uint channel id per call, with no inputs.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories
{
    internal interface IChannelIdFactory
    {
        uint GenerateUniqueChannelId();
    }
}
