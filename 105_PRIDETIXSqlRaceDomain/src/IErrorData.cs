using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Error record for one error definition within a session.
    /// </summary>
    public interface IErrorData
    {
        /// <summary>
        /// Text of the error.
        /// </summary>
        string Description { get; }

        /// <summary>
        ///     Obtains the timestamp representing when the error occurred for the first time.
        /// </summary>
        long FirstOccurrenceTimestamp { get; }

        /// <summary>
        ///     Gets the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Maps each timestamp to the error status at that time. It is settable, so the whole
        /// series can be replaced.
        /// </summary>
        IDictionary<long, ErrorStatusType> TimestampAndStatusSeries { get; set; }
    }
}
