/*
 * Records where one channel's bits sit in a sample, plus its channel id, interval and data type;
 * the file-based ConfigurationProcess builds one per signal.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    public struct ChannelDataInfo
    {
        public ChannelDataInfo(uint numBits, uint startByte, uint startBit, uint channelId, long channelFrequency, DataType dataType)
        {
            this.NumBits = numBits;
            this.StartByte = startByte;
            this.StartBit = startBit;
            this.ChannelId = channelId;
            this.ChannelFrequency = channelFrequency;
            this.ChannelDataType = dataType;
        }

        public uint NumBits { get; set; }
        public uint StartByte { get; set; }
        public uint StartBit { get; set; }
        public uint ChannelId { get; set; }
        public DataType ChannelDataType { get; set; }
        /// <summary>
        /// Holds the interval from Frequency.ToInterval, not a frequency.
        /// </summary>
        public long ChannelFrequency { get; set; }
    }
}
