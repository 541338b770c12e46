/*
 * Contract that hands out a config processor for each session key and discards one processor or
 * all of them.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface IConfigProcessorProvider
    {
        IConfigProcessor GetConfigProcessor(string sessionKey);
        void RemoveConfigProcessor(string sessionKey);
        void RemoveAll();
    }
}
