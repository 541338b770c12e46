/*
 * COM-visible compare modes; None is 4, not 0, so an unset value is WholeSession rather than None.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    [ComVisible(true), Guid("D06716F1-6868-4ED4-AF07-13758A9A3E67")]
    public enum CompareModeType
    {
        WholeSession = 0,
        SingleLap = 1,
        FastestLap = 2,
        AbsoluteWholeSession = 3,
        None = 4,
        TimeBased = 5,
        LieUpLaps = 6,
        CompareLaps = 7,
    }
}
