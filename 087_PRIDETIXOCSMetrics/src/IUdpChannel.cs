/*
 * Contract for a channel that sends one byte array as a datagram.
 */
namespace PRIDETIX.OCS.Metrics
{
    internal interface IUdpChannel
    {
        void SendData(byte[] dataToSend);
    }
}
