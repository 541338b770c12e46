/*
 * Defines the request and reply for a search over several sessions. The request carries a list of
 * SessionDataItem entries and the sender's id, and the reply carries the matches in one of two
 * forms.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Remoting.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class FindSessionsMessage : MessageBase
   {
      public FindSessionsMessage(IList<SessionDataItem> sessionDataItems, Guid senderId) : base(MessageEntityType.FindSessions, Guid.Empty)
      {
         this.sessionDataItems = sessionDataItems;
         SenderId = senderId;
      }

      public IList<SessionDataItem> SessionDataItems => sessionDataItems; 

      public Guid SenderId { get; private set; }
      private readonly IList<SessionDataItem> sessionDataItems;
   }

   internal class FindSessionsMessageResponse : MessageBase
   {
      /// <summary>
      /// Only MatchingSessions is set here and MatchingSessionSummaryContainers stays null; the
      /// other constructor does the reverse, so a reader has to check which one is present.
      /// </summary>
      public FindSessionsMessageResponse(IList<SessionSummary> matchingSessions) : base(MessageEntityType.FindSessionsResponse, Guid.Empty)
      {
         MatchingSessions = matchingSessions;
      }

      public FindSessionsMessageResponse(List<SessionSummaryData> matchingSessions) : base(MessageEntityType.FindSessionsResponse, Guid.Empty)
      {
         MatchingSessionSummaryContainers = matchingSessions;
      }

      public List<SessionSummaryData> MatchingSessionSummaryContainers { get; private set; }

      public IList<SessionSummary> MatchingSessions { get; private set; }
   }
}
