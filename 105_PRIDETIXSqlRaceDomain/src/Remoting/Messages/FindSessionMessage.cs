/*
 * Asks for one session by its SessionKey against a given connection string; the key travels as a
 * property, while the base receives Guid.Empty rather than the session key.
 */
using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class FindSessionMessage : MessageBase
   {
      public FindSessionMessage(SessionKey sessionKey, string connectionString) : base(MessageEntityType.FindSession, Guid.Empty)
      {
         SessionKey = sessionKey;
         ConnectionString = connectionString;
      }

      public string ConnectionString { get; }

      public SessionKey SessionKey { get; }
   }
}
