/*
 * Serves CAN data for a remote session by sending messages through RemoteRepositoryBase. Add and
 * Remove send one-way EntityMessages of type CanDataMessage carrying the session key and
 * connection string, the same type ClientMessageProcessor routes to its CAN processor. The
 * GetCanData overloads and GetCanDataSamples send a GetCanDataMessage and wait for the reply.
 * Dispose does nothing.
 */
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal class RemoteCanDataRepository : RemoteRepositoryBase, ICanDataRepository, ISessionSpecific, IDisposable
    {
        public RemoteCanDataRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
            : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
        {
        }

        /// <summary>
        /// Returns true whenever SendMessage returns, without awaiting any reply; busId does not go
        /// into the message.
        /// </summary>
        public bool Add(ushort busId, CanInstance item)
        {
            var message = new EntityMessage<CanInstance>(SessionContext.SessionKey, SessionContext.ConnectionString, item, ItemActionType.Add, MessageEntityType.CanDataMessage);
            SendMessage(message);
            return true;
        }

        /// <summary>
        /// One bus and one CAN id over a time span. Any reply that is not a
        /// GetCanDataMessageResponse, null included, yields a new empty list, so a failed exchange
        /// looks the same as no data.
        /// </summary>
        public IList<CanInstance> GetCanData(ushort busId, uint canId, long startTime, long endTime)
        {
            var canDataMessage = new GetCanDataMessage(SessionContext.SessionKey, SessionContext.ConnectionString, busId, canId, startTime, endTime);
            var response = SendAndReceiveMessage(canDataMessage) as GetCanDataMessageResponse;
            if (response != null)
            {
                return response.CanDataInstances;
            }
            return new List<CanInstance>();
        }

        /// <summary>
        /// Same exchange and fallback, filtered by bus only.
        /// </summary>
        public IList<CanInstance> GetCanData(ushort busId, long startTime, long endTime)
        {
            var canDataMessage = new GetCanDataMessage(SessionContext.SessionKey, SessionContext.ConnectionString, busId, startTime, endTime);
            var response = SendAndReceiveMessage(canDataMessage) as GetCanDataMessageResponse;
            if (response != null)
            {
                return response.CanDataInstances;
            }
            return new List<CanInstance>();
        }

        /// <summary>
        /// Same exchange and fallback, with no bus or CAN id filter.
        /// </summary>
        public IList<CanInstance> GetCanData(long startTime, long endTime)
        {
            var canDataMessage = new GetCanDataMessage(SessionContext.SessionKey, SessionContext.ConnectionString, startTime, endTime);
            var response = SendAndReceiveMessage(canDataMessage) as GetCanDataMessageResponse;
            if (response != null)
            {
                return response.CanDataInstances;
            }
            return new List<CanInstance>();
        }

        /// <summary>
        /// Count-based query: asks for numberOfSamples instances starting at startTime in the given
        /// direction, one sample forward by default.
        /// </summary>
        public IList<CanInstance> GetCanDataSamples(ushort busId, long startTime, int numberOfSamples = 1, StepDirection direction = StepDirection.Forward)
        {
            var canDataMessage = new GetCanDataMessage(SessionContext.SessionKey, SessionContext.ConnectionString, busId, startTime, numberOfSamples, direction);
            var response = SendAndReceiveMessage(canDataMessage) as GetCanDataMessageResponse;
            if (response != null)
            {
                return response.CanDataInstances;
            }
            return new List<CanInstance>();
        }

		/// <summary>
		/// Sent one-way like Add, so the caller gets no indication of whether anything was removed.
		/// </summary>
		public void Remove(CanInstance item)
        {
            var message = new EntityMessage<CanInstance>(SessionContext.SessionKey, SessionContext.ConnectionString, item, ItemActionType.Remove, MessageEntityType.CanDataMessage);
            SendMessage(message);
        }

		#region IDisposable methods

		public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
        }

		#endregion
	}
}
