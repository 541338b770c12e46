using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Applies CAN data pushed by the server to the session's CAN collection without writing it
    /// back through the repository.
    /// </summary>
    internal class CanCollectionProcessor
    {
        private readonly CanCollection canData;

        public CanCollectionProcessor(CanCollection canData)
        {
            this.canData = canData;
        }

        public void ProcessMessage(EntityMessage<CanInstance> message)
        {
            if (message.ActionType == ItemActionType.Add)
            {
                this.canData.AddNoRepository(message.Items);
            }
        }
    }
}
