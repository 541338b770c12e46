/*
 * The two formats a session can take: Database or SSN2.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    public enum SessionFormat
    {
        Database,
        SSN2
    }
}
