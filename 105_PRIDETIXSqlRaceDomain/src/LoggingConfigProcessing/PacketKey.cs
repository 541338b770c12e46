namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// A controller id with a row address: the key of a row channel mapping.
    /// </summary>
    internal readonly struct PacketKey
    {
        public PacketKey(byte controllerId, uint address)
        {
            ControllerId = controllerId;
            Address = address;
        }

        public byte ControllerId { get; }

        public uint Address { get; }

        public override string ToString()
        {
            return string.Format("{0}:{1:X8}", ControllerId, Address);
        }
    }
}
