/*
 * Contract that updates a session from the recorder's session info.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    internal interface ISessionDetailUpdater
    {
        void UpdateSession(RecorderSessionInfo sessionInfo);
    }
}
