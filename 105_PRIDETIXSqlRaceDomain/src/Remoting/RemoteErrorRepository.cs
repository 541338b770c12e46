/*
 * Fetches a session's error records for a time window from a remote server in one request/response
 * exchange; Dispose does no work.
 */
namespace PRIDETIX.SqlRace.Domain.Remoting
{
    using System.Collections.Generic;
    using System.Threading;
    using Domain.Infrastructure.DataProviders;
    using Domain.Infrastructure.Performance;
    using Domain.Remoting.Messages;
    using Domain.Repositories.Errors;

    /// <summary>
    /// An error repository that talks to a remote sqlrace server that manages the actual database.
    /// </summary>
    internal class RemoteErrorRepository : RemoteRepositoryBase, IErrorRepository
    {
        public RemoteErrorRepository(ISessionContext sessionContext,
                                     IRemoteConnectionManager remoteConnectionManager,
                                     IClientMessagingCounters clientMessagingCounters)
            : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
        {
        }

        /// <summary>
        /// The cancellation token is not passed on. A null reply or one of another type yields an
        /// empty list instead of an exception.
        /// </summary>
        public IEnumerable<ErrorData> GetErrorData(long startTime, long endTime, CancellationToken cancellationToken)
        {
            var request = new GetErrorDataMessage(SessionContext.SessionKey, SessionContext.ConnectionString, startTime, endTime);

            if (SendAndReceiveMessage(request) is GetErrorDataMessageResponse response)
                return response.ErrorDatas;

            return new List<ErrorData>();
        }

        public void Dispose()
        {
        }
    }
}
