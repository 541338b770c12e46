/*
 * Holds a compare mode and a comparison lap, which is set together with that lap's session key.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain;

public interface ICompareSessionMode
{
    SessionCompareMode CompareMode { get; set; }
    ILap ComparisonLap { get; }
    SessionKey ComparisonLapSessionKey { get; }

    void SetComparisonLap(ILap comparisonLap, SessionKey comparisonLapSessionKey);
}
