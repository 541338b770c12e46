/*
 * Carries an error text and its MessagingErrorType as a message tied to no key, since the base
 * gets Guid.Empty; ToString prints both, type first, after an ErrorMessage prefix.
 */
using PRIDETIX.SqlRace.Messaging.Interface;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   internal class ErrorMessage : MessageBase
   {
      public ErrorMessage(string errorMessage, MessagingErrorType messagingErrorType) : base(MessageEntityType.ErrorMessage, Guid.Empty)
      {
         message = errorMessage;
         errorType = messagingErrorType;
      }

      public MessagingErrorType MessagingErrorType => errorType;

      public string Message => message; 

      public override string ToString()
      {
         return $"ErrorMessage: {errorType}, {message}"; 
      }

      private readonly string message;
      private MessagingErrorType errorType;
   }
}
