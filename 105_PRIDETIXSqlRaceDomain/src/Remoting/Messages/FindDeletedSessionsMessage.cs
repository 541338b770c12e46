/*
 * Request to find deleted sessions that carries only the sender's id; the base key is Guid.Empty,
 * so it names no particular session.
 */
using PRIDETIX.SqlRace.Messaging.Interface;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class FindDeletedSessionsMessage : MessageBase
   {
      public FindDeletedSessionsMessage(Guid senderId) : base(MessageEntityType.FindDeletedSessions, Guid.Empty)
      {
         SenderId = senderId;
      }

      public Guid SenderId { get; private set; }
   }
}
