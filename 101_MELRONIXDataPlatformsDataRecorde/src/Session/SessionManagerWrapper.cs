/*
 * Thin wrapper over the SQL Race SessionManager that creates client sessions with a generated team
 * id, behind an interface.
 */
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;

internal class SessionManagerWrapper : ISessionManagerWrapper
{
    private readonly SessionManager sessionManager;

    public SessionManagerWrapper(SessionManager sessionManager)
    {
        this.sessionManager = sessionManager;
    }

    /// <summary>
    /// The last two arguments are always passed as empty strings, so callers cannot set them.
    /// </summary>
    public IClientSession CreateSessionGeneratingTeamId(string connectionString, SessionKey sessionKey, string identifier, DateTime sessionDate, string sessionType)
    {
        return sessionManager.CreateSessionWithGeneratedTeamId(connectionString, sessionKey, identifier, sessionDate, sessionType, string.Empty, string.Empty);
    }
}
