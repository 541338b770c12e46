/*
 * Lazily creates a single session manager wrapper on the first Provide call and returns that same
 * instance on every later call.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal class SessionManagerProvider : ISessionManagerProvider
{
    private ISessionManagerWrapper? sessionManager;

    public ISessionManagerWrapper Provide()
    {
        sessionManager ??= new SessionManagerWrapper(SessionManager.CreateSessionManager());
        return sessionManager;
    }
}
