/*
 * Contract that starts a session from recorder session info and announces starts through an event
 * with a string argument.
 */
using System;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    internal interface ISqlRaceSessionStartHandler
    {
        event EventHandler<string> SessionStarted;
        void StartSession(RecorderSessionInfo sessionStartDto);
    }
}
