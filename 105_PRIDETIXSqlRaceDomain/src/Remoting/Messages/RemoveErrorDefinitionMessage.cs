using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
	/// <summary>
	/// Removes a list of error definitions
	/// </summary>
	internal class RemoveErrorDefinitionMessage : MessageBase 
    {
        #region Construction and Destruction

        /// <summary>
        /// Instantiate a new message
        /// </summary>
        /// <param name="messageOriginator">Key identifying the client sending the message</param>
        /// <param name="sessionKey">Key identifying the session</param>
		/// <param name="errorDefinitions">List of error definitions to remove</param>
        public RemoveErrorDefinitionMessage(Guid messageOriginator, Guid sessionKey, List<ErrorDefinition> errorDefinitions)
            :base((UInt16)MessageCode.RemoveErrorDefinitions, sessionKey)
        {
			// The originator lets receivers tell which client sent the removal.
			this.MessageOriginator = messageOriginator;
			
			// The list is kept as given, so later changes to it by the caller show in the message.
			ErrorDefinitions = errorDefinitions;
        }

        #endregion

		#region Public Properties

		/// <summary>
		/// Gets list of error definitions to remove
		/// </summary>
		public List<ErrorDefinition> ErrorDefinitions
		{
			get;
			private set;
		}

		#endregion
	}
}
