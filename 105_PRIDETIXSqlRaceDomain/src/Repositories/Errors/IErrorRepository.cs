/*
 * Per-session source of error data, read between two times and stoppable through a cancellation
 * token.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Errors
{
    internal interface IErrorRepository : ISessionSpecific, IDisposable
    {
        IEnumerable<ErrorData> GetErrorData(long startTime, long endTime, CancellationToken cancellationToken);
    }
}
