/*
 * Groups compare modes: SingleLapRepeat and FastestLap are lap modes, and WholeSession and
 * AbsoluteWholeSession are whole-session modes. Any other mode is in neither group.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class SessionCompareModeExtensions
{
    public static bool IsLapMode(this SessionCompareMode sessionCompareMode)
    {
        return ((sessionCompareMode == SessionCompareMode.SingleLapRepeat) ||
                (sessionCompareMode == SessionCompareMode.FastestLap));
    }

    public static bool IsWholeSessionMode(this SessionCompareMode sessionCompareMode)
    {
        return ((sessionCompareMode == SessionCompareMode.WholeSession) ||
                (sessionCompareMode == SessionCompareMode.AbsoluteWholeSession));
    }
}
