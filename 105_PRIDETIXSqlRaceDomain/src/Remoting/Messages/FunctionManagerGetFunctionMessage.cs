/*
 * Requests one function definition from the function manager by its Guid; the id is kept in a
 * readonly field, and the base key is Guid.Empty.
 */
using System;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   public class FunctionManagerGetFunctionMessage : MessageBase
   {

      public FunctionManagerGetFunctionMessage(Guid functionId) : base(MessageEntityType.FunctionManagerGetFunctionRequest, Guid.Empty)
      {
         this.functionId = functionId;
      }

      public Guid FunctionId
      {
         get { return functionId; }
      }

      #region Private fields

      private readonly Guid functionId;

      #endregion
   }
}
