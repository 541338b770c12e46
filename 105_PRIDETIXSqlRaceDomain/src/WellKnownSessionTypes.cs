/*
 * Holds the session type string used for file sessions.
 */
namespace PRIDETIX.SqlRace.Domain
{
    internal static class WellKnownSessionTypes
    {
        internal const string FileSession = "FileSession";

    }
}
