/*
 * Applies received error messages to the session's error collection: an Add passes the whole item
 * list in one call, and any other action, Remove included, is ignored.
 */
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// This class should not be accessed outside of this assembly.
    /// </summary>
    internal class ErrorCollectionProcessor
    {
        private readonly ErrorCollection errors;

        public ErrorCollectionProcessor(ErrorCollection errors)
        {
            this.errors = errors;
        }

        public void ProcessMessage(EntityMessage<ErrorData> message)
        {
            if (message.ActionType == ItemActionType.Add)
            {
                this.errors.AddNoRepository(message.Items);
            }
        }
    }
}
