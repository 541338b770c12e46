/*
 * Asks to load a session by key over a connection string for a named user, with a flag for child
 * items and the sender's id. The key is held in SessionKey while the base gets Guid.Empty, and the
 * reply timeout is overridden to 6000.
 */
using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class LoadSessionMessage : MessageBase
   {
      public LoadSessionMessage(SessionKey sessionKey, string connectionString, bool loadChildItems, string userName, Guid senderId) : base(MessageEntityType.LoadSession, Guid.Empty)
      {
         ConnectionString = connectionString;
         UserName = userName;
         SessionKey = sessionKey;
         LoadChildItems = loadChildItems;
         SenderId = senderId;
      }

      public string ConnectionString { get; }

      /// <summary>
      /// SenderId is the only property here with a public setter, so it can be changed after
      /// construction.
      /// </summary>
      public Guid SenderId { get; set; }

      public bool LoadChildItems { get; private set; }

      public SessionKey SessionKey { get; private set; }

      public override string ToString()
      {
         return string.Format("LoadSessionMessage {0}, User: {1}", SessionKey, UserName);
      }

      public string UserName { get; private set; }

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
   }
}
