/*
 * Declares starting a data feed into a packet handler for a session, and stopping it by session
 * key.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface IDataFeeder
    {
        void Start(string dataSource, string sessionKey, IPacketContainerHandler packetContainerHandler);
        void Stop(string sessionKey);
    }
}
