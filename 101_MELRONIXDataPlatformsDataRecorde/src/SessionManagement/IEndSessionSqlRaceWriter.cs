/*
 * Contract that ends a session by key and announces stops through an event with a string argument.
 */
using System;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    internal interface IEndSessionSqlRaceWriter
    {
        event EventHandler<string> SessionStopped;
        void EndSession(string sessionKey);
    }
}
