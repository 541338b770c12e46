/*
 * Contract whose single method supplies the session manager wrapper, which creates client
 * sessions.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface ISessionManagerProvider
    {
        ISessionManagerWrapper Provide();
    }
}
