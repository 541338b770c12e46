/*
 * Carries a list of error definitions for one session as a message of type 28, and records which
 * originator sent it.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    internal class AddErrorDefinitionMessage : MessageBase
    {
        public AddErrorDefinitionMessage(Guid messageOriginator, Guid sessionKey, List<ErrorDefinition> errorDefinitions)
            : base(28, sessionKey)
        {
            MessageOriginator = messageOriginator;
            ErrorDefinitions = errorDefinitions;
        }

        public List<ErrorDefinition> ErrorDefinitions { get; private set; }
    }
}
