using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.CAN
{
    /// <summary>
    /// One CAN frame: when it was seen on which bus, its CAN id, whether it was received (1) or
    /// sent (0), and its payload.
    /// </summary>
    [Serializable]
    public class CanInstance : EntityBase
    {
        public CanInstance(long timestamp, byte isReceived, ushort busId, uint canId, byte[] message)
        {
            Timestamp = timestamp;
            IsReceived = isReceived;
            BusId = busId;
            CanId = canId;
            Message = message ?? Array.Empty<byte>();
        }

        public long Timestamp { get; }

        public byte IsReceived { get; }

        public ushort BusId { get; }

        public uint CanId { get; }

        public byte[] Message { get; }

        public override string ToString()
        {
            return $"Timestamp: {Timestamp}, BusId: {BusId}, CanId: {CanId}, IsReceived: {IsReceived}, Length: {Message.Length}";
        }
    }
}
