/*
 * Collects parameter identifier to channel id pairs in a typed table named
 * "ParameterChannelMapping", one row per pair. The session id fixed at construction is put in the
 * first column of every row, so each table instance holds mappings for one session.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    // Parameter Identifier to ChannelId Mappings are stored in the back end
    internal class ParameterChannelMappingDataTable : TypedDataTableBase<KeyValuePair<string, uint>>
    {
        public ParameterChannelMappingDataTable(int sessionId, int capacity) : base("ParameterChannelMapping", capacity)
        {
            this.sessionId = sessionId;
            this.AddColumns(new List<ColumnNameType>()
                           {
                               new ColumnNameType() {Name = "SessionId", Type = "System.Int32"},
                               new ColumnNameType() {Name = "ParameterIdentifier", Type = "System.String"},
                               new ColumnNameType() {Name = "ChannelId", Type = "System.Int64"},
                           });
        }

        private readonly int sessionId;

        /// <summary>
        /// The pair's string key becomes ParameterIdentifier and its uint value goes into the Int64
        /// ChannelId column; every uint value fits in Int64, so no channel id is truncated.
        /// </summary>
        public override void Add(KeyValuePair<string, uint> mapping)
        {
            Rows.Add(new object[]
                         {
                             sessionId,
                             mapping.Key,
                             mapping.Value
                         });
        }
    }
}
