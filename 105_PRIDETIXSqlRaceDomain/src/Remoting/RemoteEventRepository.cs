/*
 * Forwards event storage for one session to a remote end by wrapping each call in a message
 * stamped with the session key and connection string from the session context. Add and Remove
 * build an EntityMessage tagged as event data and hand it to the base class's SendMessage.
 * GetEvents sends a time-range query through SendAndReceiveMessage and reads the events from the
 * typed reply.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using System.Threading;

namespace PRIDETIX.SqlRace.Domain.Remoting;

internal class RemoteEventRepository : RemoteRepositoryBase, IEventRepository
{
    public RemoteEventRepository(ISessionContext sessionContext, IRemoteConnectionManager remoteConnectionManager, IClientMessagingCounters clientMessagingCounters)
        : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
    {
    }

    public FilestreamCounters FilestreamCounters { get; set; }

    public bool Add(Event item)
    {
        EntityMessage<Event> message = new EntityMessage<Event>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Add, MessageEntityType.EventDataMessage);

        SendMessage(message);

        // True is returned once SendMessage comes back; the value does not depend on any reply
        // from the remote side.
        return true;
    }


    public void Remove(Event item)
    {
        EntityMessage<Event> message = new EntityMessage<Event>(SessionContext.SessionKey, SessionContext.ConnectionString, item,
            Messages.ItemActionType.Remove, MessageEntityType.EventDataMessage);

        SendMessage(message);
    }

    public IList<Event> GetEvents(long startTime, long endTime, CancellationToken cancellationToken)
    {
        GetEventDataMessage message = new GetEventDataMessage(SessionContext.SessionKey, SessionContext.ConnectionString, startTime, endTime);
        GetEventDataMessageResponse response = SendAndReceiveMessage(message) as GetEventDataMessageResponse;

        // A reply that is missing, or is not a GetEventDataMessageResponse, gives a fresh empty
        // list instead of null.
        return response != null 
                ? response.Events 
                : new List<Event>();
    }

    public void Dispose()
    {
        Dispose(true);
    }

    private void Dispose(bool disposing)
    {
    }
}
