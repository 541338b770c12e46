/*
 * Requests error data for a session between a start time and an end time over a connection string,
 * with the session key passed to the base; the reply timeout is overridden to 6000, three times
 * the CAN data request's 2000.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class GetErrorDataMessage : MessageBase
   {
      public GetErrorDataMessage(SessionKey sessionKey, string connectionString, long startTime, long endTime) : base(MessageEntityType.GetErrorData, sessionKey)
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
            return 6000; // (6 seconds)
         }
      }

      public long StartTime { get; }
   }
}
