/*
 * Resolves the column positions of a parameter query result once, so code reading many rows can
 * index columns by number instead of by name. The base constructor runs first with the same reader
 * and resolves its own columns, then this constructor adds the channel and RDA columns.
 */
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    internal class ParameterOrdinals : ParameterOrdinalsBase
    {
        public ParameterOrdinals(IDataRecord reader) : base(reader)
        {
            // GetOrdinal throws when a column is absent, so the reader has to come from a query
            // that returns all six of these columns.
            rda = reader.GetOrdinal("RDA");
            channelId = reader.GetOrdinal("ChannelId");
            channelName = reader.GetOrdinal("ChannelName");
            channelDataTypeId = reader.GetOrdinal("DataTypeId");
            channelSourceId = reader.GetOrdinal("ChannelSourceId");
            channelInterval = reader.GetOrdinal("Interval");
        }

        private readonly int rda;
        private readonly int channelId;
        private readonly int channelName;
        private readonly int channelDataTypeId;
        private readonly int channelSourceId;
        private readonly int channelInterval;

        /// <summary>
        /// Each property returns a column position in the reader, not the column's value.
        /// </summary>
        public int ChannelInterval
        {
            get { return channelInterval; }
        }

        public int ChannelSourceId
        {
            get { return channelSourceId; }
        }

        public int ChannelDataTypeId
        {
            get { return channelDataTypeId; }
        }

        public int ChannelName
        {
            get { return channelName; }
        }

        public int ChannelId
        {
            get { return channelId; }
        }

        public int RDA
        {
            get { return rda; }
        }
    }
}
