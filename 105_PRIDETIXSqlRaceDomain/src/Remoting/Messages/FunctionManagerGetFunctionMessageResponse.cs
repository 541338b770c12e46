/*
 * Reply to a single-function request that carries the FunctionDefinition in a readonly field set
 * by the constructor; the class is sealed and, like its request, uses Guid.Empty as the base key.
 */
using System;
using PRIDETIX.SqlRace.Functions.Types;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    public sealed class FunctionManagerGetFunctionMessageResponse : MessageBase
    {
      /// <summary>
      /// Gets FunctionDefinition.
      /// </summary>
      public FunctionDefinition FunctionDefinition
         {
            get { return functionDefinition;}
         }

      public FunctionManagerGetFunctionMessageResponse(FunctionDefinition functionDefinition)
         : base(MessageEntityType.FunctionManagerGetFunctionResponse, Guid.Empty)
         {
            this.functionDefinition = functionDefinition;
         }
      
      #region Private fields

      private readonly FunctionDefinition functionDefinition;

      #endregion

    }
}
