/*
 * Distinguishes a notification that a parameter was resolved from one that resolution has ended.
 */
namespace PRIDETIX.SqlRace.Common.ParameterResolution
{
    internal enum ParameterResolvedEventType
    {
        Resolved,
        Ended
    }
}
