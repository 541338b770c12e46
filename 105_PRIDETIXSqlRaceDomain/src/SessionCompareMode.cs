/*
 * How sessions are compared: whole session, a repeated single lap, fastest lap, or absolute whole
 * session.
 */
namespace PRIDETIX.SqlRace.Domain
{
    public enum SessionCompareMode
    {
        WholeSession = 0,
        SingleLapRepeat = 1,
        FastestLap = 2,
        AbsoluteWholeSession = 3
    }
}
