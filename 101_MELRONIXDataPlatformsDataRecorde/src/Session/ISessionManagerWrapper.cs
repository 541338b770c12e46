/*
 * Contract around a session manager. It creates a client session from a connection string, session
 * key, identifier, date and session type.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain;
using System;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session
{
    internal interface ISessionManagerWrapper
    {
        IClientSession CreateSessionGeneratingTeamId(string connectionString, SessionKey sessionKey,
            string identifier, DateTime sessionDate, string sessionType);
    }
}
