/*
 * Asks to initialise a function, named by its identifier, within a session, and carries the
 * sender's id. Unlike most requests here, the session key goes to the base as well as into Key,
 * and the reply timeout is the longest of these messages.
 */
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class FunctionInitialiseMessage : MessageBase
   {
      public FunctionInitialiseMessage(SessionKey key, String functionIdentifier, Guid senderId)
         : base(MessageEntityType.InititialiseFunction, key)
      {
         Key = key;
         FunctionIdentifier = functionIdentifier;
         SenderId = senderId;
      }

      public SessionKey Key { get; set; }

      public Guid SenderId { get; private set; }


      public String FunctionIdentifier { get; private set; }

      /// <summary>
      /// Gets the response timeout.
      /// </summary>
      internal override ushort ResponseTimeout
      {
         get
         {
            return 20000; // (20 seconds)
         }
      }

   }
}
