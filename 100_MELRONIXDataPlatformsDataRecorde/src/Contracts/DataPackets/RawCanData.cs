/*
 * Carries one CAN frame: timestamp, bus number, CAN id, payload bytes and CanType.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    public class RawCanData
    {
        public readonly ulong Timestamp;
        public readonly uint Bus;
        public readonly uint CanId;
        /// <summary>
        /// The array is stored by reference, so later writes by the caller to the same array change
        /// this frame's payload.
        /// </summary>
        public readonly byte[] Payload;
        public readonly CanType CanType;

        public RawCanData(ulong timestamp, uint bus, uint canId, byte[] payload, CanType canType)
        {
            Timestamp = timestamp;
            Bus = bus;
            CanId = canId;
            Payload = payload;
            CanType = canType;
        }
    }
}
