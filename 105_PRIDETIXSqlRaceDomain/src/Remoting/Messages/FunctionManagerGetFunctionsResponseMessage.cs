/*
 * Reply listing function definitions; unlike the other replies here it takes its base key from the
 * caller, and FunctionDefinitions has a public setter, so the list can be replaced after
 * construction.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Functions.Types;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   public class FunctionManagerGetFunctionsResponseMessage : MessageBase
   {
      public IList<IFunctionDefinition> FunctionDefinitions { get; set; }

      public FunctionManagerGetFunctionsResponseMessage(Guid messageKey, IList<IFunctionDefinition> functionDefinitions)
         : base(MessageEntityType.FunctionManagerGetFunctionsResponse, messageKey)
      {
         FunctionDefinitions = functionDefinitions;
      }
      
   }
}
