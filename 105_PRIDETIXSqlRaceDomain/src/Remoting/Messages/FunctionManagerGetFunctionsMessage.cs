using System;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   /// <summary>
   /// Public and keyed with Guid.Empty; the request is filtered only by the FunctionType passed in.
   /// </summary>
   public class FunctionManagerGetFunctionsMessage : MessageBase
   {
      /// <summary>
      /// Gets FunctionType.
      /// </summary>
      public FunctionType FunctionType
      {
         get { return functionType; }
      }

      /// <summary>
      ///   Creates a new instance of the <see cref = "FunctionManagerGetFunctionsMessage" /> class.
      /// </summary>
      /// <param name = "functionType">The functionType</param>
      public FunctionManagerGetFunctionsMessage(FunctionType functionType)
         : base(MessageEntityType.FunctionManagerGetFunctionsRequest, Guid.Empty)
      {
         this.functionType = functionType;
      }
      
      #region Private fields

      private readonly FunctionType functionType;

      #endregion
   }
}
