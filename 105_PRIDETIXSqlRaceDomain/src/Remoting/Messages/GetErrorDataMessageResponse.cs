/*
 * Reply carrying a session's error data as an IEnumerable rather than a list, so it offers no
 * count or index to readers.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class GetErrorDataMessageResponse : MessageBase
   {
      public GetErrorDataMessageResponse(SessionKey sessionKey, IEnumerable<ErrorData> errorDatas) : base(MessageEntityType.GetErrorDataResponse, sessionKey)
      {
         ErrorDatas = errorDatas;
      }

      public IEnumerable<ErrorData> ErrorDatas { get; }
   }
}
