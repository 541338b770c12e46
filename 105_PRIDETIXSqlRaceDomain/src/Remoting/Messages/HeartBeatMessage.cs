/*
 * Heartbeat for a session that carries a raw byte payload; the array is stored by reference and
 * can be set only inside the class.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class HeartBeatMessage : MessageBase
   {
      public HeartBeatMessage(SessionKey sessionKey, byte[] data) : base(MessageEntityType.HeartBeatMessage, sessionKey)
      {
         Data = data;
      }

       public byte[] Data
      {
         get;
         private set;
      }
   }
}
