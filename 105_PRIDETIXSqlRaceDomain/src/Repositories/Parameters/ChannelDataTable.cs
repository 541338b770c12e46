/*
 * Builds rows of channel data for a table named "ParameterChannel" and registers six column
 * mappings in the constructor. The session id given at construction is held in a field and written
 * into every row, so one table instance carries the channels of a single session.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    internal class ChannelDataTable : ColumnMappedDataTable<Channel>
    {
        public ChannelDataTable(int sessionId, int capacity) : base("ParameterChannel", capacity)
        {
            this.sessionId = sessionId;
            // The six mappings are registered in the same order as the values Add writes into each
            // row; adding or reordering a column means changing both places.
            AddColumnMapping(0, new ColumnNameType() {Name = "SessionId", Type = "System.Int32"});
            AddColumnMapping(1, new ColumnNameType() {Name = "ChannelId", Type = "System.Int64"});
            AddColumnMapping(4, new ColumnNameType() {Name = "ChannelName", Type = "System.String"});
            AddColumnMapping(5, new ColumnNameType() {Name = "DataTypeId", Type = "System.Byte"});
            AddColumnMapping(6, new ColumnNameType() {Name = "ChannelSourceId", Type = "System.Byte"});
            AddColumnMapping(7, new ColumnNameType() {Name = "Interval", Type = "System.Int64"});
        }

        private readonly int sessionId;

        /// <summary>
        /// DataType and DataSource are enums and are cast to int before they go into the row;
        /// Interval goes into the Int64 column.
        /// </summary>
        public override void Add(Channel channel)
        {
            Rows.Add(new object[]
                         {
                             sessionId,
                             channel.Id,
                             channel.Name,
                             (int) channel.DataType,
                             (int) channel.DataSource,
                             channel.Interval
                         });
        }
    }
}
