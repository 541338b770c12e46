using System;
using System.Collections.Generic;
using System.Threading;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Per-session error lookup. It is disposable, so the owner must dispose it with the session.
    /// </summary>
    internal interface IErrorDataService : Repositories.Errors.IErrorRepository
    {
        /// <summary>
        /// Retrieves all data for the parameters supplied.
        /// </summary>
        /// <param name="startTime">The start time for the data to retrieve.</param>
        /// <param name="endTime">The end time for the data to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        IEnumerable<ErrorData> GetErrorData(long startTime, long endTime, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <param name="errorDefinition">The error definition.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <returns>
        /// List of errors keyed by error definition identifier
        /// </returns>
        IDictionary<string, ErrorData> GetErrorData(ErrorDefinition errorDefinition, long startTime, long endTime);

        /// <summary>
        /// Retrieves the errors for the parameters within supplied application groups and time range.
        /// </summary>
        /// <param name="startTime">The start time for the data to retrieve.</param>
        /// <param name="endTime">The end time for the data to retrieve.</param>
        /// <param name="groups">The list of application groups to search on.</param>
        IEnumerable<ErrorData> GetErrorDataForApplicationGroups(long startTime, long endTime, IEnumerable<string> groups);

        /// <summary>
        /// Retrieves the errors for the parameters identifiers supplied.
        /// </summary>
        /// <param name="startTime">The start time for the data to retrieve.</param>
        /// <param name="endTime">The end time for the data to retrieve.</param>
        /// <param name="identifiers">The list of identifiers to search on.</param>
        IEnumerable<ErrorData> GetErrorDataForIdentifiers(long startTime, long endTime, IEnumerable<string> identifiers);

        /// <summary>
        /// Indicates a time period has error at the supplied identifier.
        /// </summary>
        /// <param name="identifier">The identifier to search for errors.</param>
        /// <param name="time">The time period within the session.</param>
        /// <returns>True if an error is present.</returns>
        bool IsInError(string identifier, long time);
    }
}
