using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   /// <summary>
   /// Class for getting a session transient value.
   /// </summary>
   internal class GetSessionTransientValueMessage : MessageBase
   {
      /// <summary>
      /// Keyed with Guid.Empty; the session is held in the settable SessionKey property instead.
      /// </summary>
      public GetSessionTransientValueMessage(SessionKey sessionKey, string connectionString, bool keepTillFree)
         : base(MessageEntityType.GetSessionTransientState, Guid.Empty)
      {
         SessionKey = sessionKey;
         ConnectionString = connectionString;
         KeepTillFree = keepTillFree;
      }


      public string ConnectionString { get; }

      /// <summary>
      /// Gets or sets a value indicating if the transient value should be kept until the message is freed.
      /// </summary>
      public bool KeepTillFree { get; set; }

      public SessionKey SessionKey { get; set; }

   }
}
