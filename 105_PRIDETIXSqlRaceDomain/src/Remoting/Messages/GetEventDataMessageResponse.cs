/*
 * Reply to an event data request that holds the list of Event items in a readonly field behind the
 * Events getter and passes the session key to the base.
 */
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class GetEventDataMessageResponse : MessageBase
   {
      private readonly IList<Event> events;

      public GetEventDataMessageResponse(SessionKey sessionKey, IList<Event> events) : base(MessageEntityType.GetEventDataResponse, sessionKey)
      {
         this.events = events;
      }

      public IList<Event> Events { get { return events; } }
   }
}
