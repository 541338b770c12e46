using System;

namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// How a data request reads: NoCache reads past the data cache; FillGaps fills missing samples.
    /// </summary>
    [Flags]
    public enum DataRequestFlags
    {
        None = 0,
        NoCache = 1,

        /// <summary>
        /// Samples missing from the range are filled from their neighbours.
        /// </summary>
        FillGaps = 2,

        /// <summary>
        /// Only the values past those already read are asked for: the data already read move along by the request's
        /// PartialSampleToAdvance and the new values join them at the end.
        /// </summary>
        Advancing = 4,

        /// <summary>
        /// The display draws the data left to right up to its cursor.
        /// </summary>
        DRFLAG_LEFT_TO_RIGHT = 8,

        /// <summary>
        /// Values between samples are interpolated.
        /// </summary>
        NX_REQUEST_SMOOTH = 16
    }
}
