/*
 * Requests the associates of a session over a connection string and carries the sender's id; the
 * session key goes to the base rather than into a property.
 */
using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class GetSessionAssociatesMessage : MessageBase
   {
      public GetSessionAssociatesMessage(SessionKey sessionKey, string connectionString, Guid senderId) : base(MessageEntityType.GetSessionAssociates, sessionKey)
      {
         ConnectionString = connectionString;
         SenderId = senderId;
      }

      public string ConnectionString { get; }

      public Guid SenderId { get; private set; }
   }
}
