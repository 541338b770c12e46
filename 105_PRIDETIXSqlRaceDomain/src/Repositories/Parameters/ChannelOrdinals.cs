/*
 * Caches the column positions of a channel result set, looked up once from a record by column
 * name. Callers can then read each row by ordinal instead of by name.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    using System.Data;

    internal class ChannelOrdinals
    {
        private readonly int channelId;
        private readonly int channelName;
        private readonly int channelDataTypeId;
        private readonly int channelSourceId;
        private readonly int channelInterval;
        private readonly int parameterId;

        /// <summary>
        /// GetOrdinal throws IndexOutOfRangeException for a missing column, so the result set must
        /// contain all six columns: ParameterId, ChannelId, ChannelName, DataTypeId,
        /// ChannelSourceId and Interval.
        /// </summary>
        public ChannelOrdinals(IDataRecord reader)
        {
            this.parameterId = reader.GetOrdinal("ParameterId");
            this.channelId = reader.GetOrdinal("ChannelId");
            this.channelName = reader.GetOrdinal("ChannelName");
            this.channelDataTypeId = reader.GetOrdinal("DataTypeId");
            this.channelSourceId = reader.GetOrdinal("ChannelSourceId");
            this.channelInterval = reader.GetOrdinal("Interval");
        }

        public int ParameterId
        {
            get
            {
                return this.parameterId;
            }
        }

        public int ChannelInterval
        {
            get
            {
                return this.channelInterval;
            }
        }

        public int ChannelSourceId
        {
            get
            {
                return this.channelSourceId;
            }
        }

        public int ChannelDataTypeId
        {
            get
            {
                return this.channelDataTypeId;
            }
        }

        /// <summary>
        /// This is the position of the name column, not the name itself; the same is true of every
        /// other property here.
        /// </summary>
        public int ChannelName
        {
            get
            {
                return this.channelName;
            }
        }

        public int ChannelId
        {
            get
            {
                return this.channelId;
            }
        }
    }
}
