/*
 * Contract that records a new coverage cursor value for a session key.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    internal interface ICoverageCursorUpdater
    {
        void UpdateCoverageCursor(string sessionKey, ulong coverageCursor);
    }
}
