/*
 * Contract that hands out a config definition repository for each session key and discards one
 * repository or all of them.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface IConfigDefinitionRepositoryProvider
    {
        IConfigDefinitionRepository GetRepository(string sessionKey);
        void RemoveRepository(string sessionKey);
        void RemoveAll();
    }
}
