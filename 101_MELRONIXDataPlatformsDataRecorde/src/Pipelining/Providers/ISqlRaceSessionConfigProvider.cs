/*
 * Keeps SqlRace session configs by session key. Each config is added from a client session
 * wrapper, read with a Try lookup and removed singly or all together.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface ISqlRaceSessionConfigProvider
    {
        void AddSessionConfig(string sessionKey, IClientSessionWrapper clientSessionWrapper);
        bool TryGetSessionConfig(string sessionKey, out ISqlRaceSessionConfig sqlRaceSessionConfig);
        void RemoveSessionConfig(string sessionKey);
        void RemoveAll();
    }
}
