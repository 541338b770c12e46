/*
 * Wraps one timestamped byte payload as an IFlushable with a zero-length time range, and packs it
 * to or from a flat byte array.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Updates
{
    internal class DataUpdate : IFlushable
    {
        private readonly long timestamp;
        private readonly byte[] data;
        private TimeRange timerange;

        public DataUpdate(long timeStamp, byte[] data)
        {
            timestamp = timeStamp;
            timerange = new TimeRange(timestamp, timestamp);
            this.data = data;
        }

        public long Timestamp
        {
            get { return timestamp; }
        }

        public TimeRange TimeRange
        {
            get { return timerange; }
        }

        /// <summary>
        /// Returns the stored array itself, so changes the caller makes show up here.
        /// </summary>
        public byte[] Data
        {
            get { return data; }
        }

        public byte[] GetBytes()
        {
            // The layout is the 8-byte timestamp in BitConverter's machine byte order, followed by
            // the payload; a 3-byte payload gives 11 bytes.
            var returnData = new byte[8 + data.Length];
            var timestampBytes = BitConverter.GetBytes(timestamp);
            Buffer.BlockCopy(timestampBytes, 0, returnData, 0, timestampBytes.Length);
            Buffer.BlockCopy(data, 0, returnData, timestampBytes.Length, data.Length);
            return returnData;
        }


        public static DataUpdate FromBytes(byte[] packedData)
        {
            // Reverses GetBytes. Arrays shorter than 8 bytes make BitConverter throw, and exactly
            // 8 bytes yield an empty payload.
            var timestamp = BitConverter.ToInt64(packedData, 0);
            var data = new byte[packedData.Length - 8];
            Buffer.BlockCopy(packedData, 8, data, 0, packedData.Length - 8);
            return new DataUpdate(timestamp, data);
        }

        public override string ToString()
        {
            return $"timestamp {timestamp}, data length {data.Length}";
        }
    }
}
