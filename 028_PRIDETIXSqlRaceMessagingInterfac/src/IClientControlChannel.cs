/*
 * Adds one combined flush-and-close call to the client channel.
 */
namespace PRIDETIX.SqlRace.Messaging.Interface
{
    internal interface IClientControlChannel : IClientChannel
    {
        void FlushAndClose();
    }
}
