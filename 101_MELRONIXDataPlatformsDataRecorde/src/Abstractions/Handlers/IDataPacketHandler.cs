/*
 * Handles one typed packet for a data source and session and returns a handle result; T is
 * contravariant, so a handler for a base packet type can serve a derived one.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers
{
    internal interface IDataPacketHandler<in T>
    {
        PacketContainerHandleResult Handle(string dataSource, string sessionKey, T packet);
    }
}
