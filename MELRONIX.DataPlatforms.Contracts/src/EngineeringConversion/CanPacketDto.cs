using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;

namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// One CAN frame. Payload holds the array given, not a copy, so later changes to that array
    /// show through.
    /// </summary>
    public class CanPacketDto : PacketDto
    {
        public CanPacketDto(string dataSource, string sessionKey, ulong nanosecondsSinceEpoch, uint canBus, uint canId,
            byte[] payload, CanTxRx txRx) : base(dataSource, sessionKey)
        {
            NanosecondsSinceEpoch = nanosecondsSinceEpoch;
            CanBus = canBus;
            CanId = canId;
            Payload = payload;
            TxRx = txRx;
        }

        public ulong NanosecondsSinceEpoch { get; }
        public uint CanBus { get; }
        public uint CanId { get; }
        public byte[] Payload { get; }
        public CanTxRx TxRx { get; }
    }
}
