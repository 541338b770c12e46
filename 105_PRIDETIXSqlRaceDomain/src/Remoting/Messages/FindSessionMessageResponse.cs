/*
 * Reply to a single-session lookup that wraps the session's SessionSummaryData, set once in the
 * constructor and read-only after that.
 */
using System;
using PRIDETIX.SqlRace.Domain.Remoting.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class FindSessionMessageResponse : MessageBase
   {
      public FindSessionMessageResponse(SessionSummaryData session) : base(MessageEntityType.FindSessionResponse, Guid.Empty)
      {
         this.Session = session;
      }

      public SessionSummaryData Session { get; }
   }
}
