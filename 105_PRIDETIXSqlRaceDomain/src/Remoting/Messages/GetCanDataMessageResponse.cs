/*
 * Reply to a CAN data request that returns a list of CanInstance items and, like the request,
 * passes the session key to the base.
 */
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class GetCanDataMessageResponse : MessageBase
   {
      public GetCanDataMessageResponse(SessionKey sessionKey,  IList<CanInstance> canDataInstances) : 
         base(MessageEntityType.GetCanDataResponse, sessionKey)
      {
         CanDataInstances = canDataInstances;
      }

      public IList<CanInstance> CanDataInstances { get; }
   }
}
