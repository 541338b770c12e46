using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// One block of a channel's stored data: the timestamp of its first sample and the sample bytes
    /// as the channel's data segment lays them out.
    /// Stream layout: timestamp (8 bytes), size of the sample data (4 bytes), the sample data.
    /// </summary>
    internal class ChannelDataBlock
    {
        public long TimeStamp { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Number of bytes of Data that hold samples.
        /// </summary>
        public int SizeOfSampleData { get; set; }

        public void SerializeToStream(Stream stream)
        {
            stream.WriteInt64(TimeStamp);
            stream.WriteInt32(SizeOfSampleData);
            stream.Write(Data, 0, SizeOfSampleData);
        }

        public static ChannelDataBlock DeserializeFromStream(Stream stream)
        {
            var timeStamp = stream.ReadInt64();
            var sizeOfSampleData = stream.ReadInt32();
            var data = new byte[sizeOfSampleData];
            var read = 0;
            while (read < sizeOfSampleData)
            {
                var count = stream.Read(data, read, sizeOfSampleData - read);
                if (count == 0)
                {
                    throw new EndOfStreamException("The channel data block ends before its sample data.");
                }

                read += count;
            }

            return new ChannelDataBlock
            {
                TimeStamp = timeStamp,
                Data = data,
                SizeOfSampleData = sizeOfSampleData
            };
        }
    }
}
