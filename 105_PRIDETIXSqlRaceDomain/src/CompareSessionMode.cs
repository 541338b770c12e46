using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain;

/// <summary>
/// How the sessions of a composite session are compared, and the lap (with the key of its
/// session) that serves as the comparison.
/// </summary>
public class CompareSessionMode : ICompareSessionMode
{
    public SessionCompareMode CompareMode { get; set; }

    public ILap ComparisonLap { get; private set; }

    public SessionKey ComparisonLapSessionKey { get; private set; }

    public void SetComparisonLap(ILap comparisonLap, SessionKey comparisonLapSessionKey)
    {
        ComparisonLap = comparisonLap;
        ComparisonLapSessionKey = comparisonLapSessionKey;
    }
}
