/*
 * Requests event data for a session between a start time and an end time over a connection string;
 * the session key goes to the base, and its reply timeout of 1000 is the shortest of the requests
 * here.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class GetEventDataMessage : MessageBase
   {
      public GetEventDataMessage(SessionKey sessionKey, string connectionString, long startTime, long endTime) : base(MessageEntityType.GetEventData, sessionKey)
      {
         ConnectionString = connectionString;
         StartTime = startTime;
         EndTime = endTime;
      }

      public string ConnectionString { get; }

      public long EndTime { get; }

      /// <summary>
      /// Gets the response timeout.
      /// </summary>
      internal override ushort ResponseTimeout
      {
         get
         {
            return 1000; // (1 second)
         }
      }

      public long StartTime { get; }
   }
}
