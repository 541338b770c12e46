/*
 * Builds the in-memory ParameterChannel table that links each parameter of a session to its
 * channels, with one row per channel.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    internal class ParameterChannelDataTable : TypedDataTableBase<Parameter>
    {
        public ParameterChannelDataTable(int capacity) : base("ParameterChannel", capacity)
        {
            this.AddColumns(new List<ColumnNameType>
                           {
                               new ColumnNameType{Name="SessionId", Type="System.Int32"},
                               new ColumnNameType{Name="ChannelId", Type="System.Int64"},
                               new ColumnNameType{Name="ChannelName", Type="System.String"},
                               new ColumnNameType{Name="DataTypeId", Type="System.Byte"},
                               new ColumnNameType{Name="ChannelSourceId", Type="System.Byte"},
                               new ColumnNameType{Name="Interval", Type="System.Int64"},
                               new ColumnNameType{Name="ParameterIdentifier", Type="System.String"}
                           });
        }

        /// <summary>
        /// A parameter with no channels adds no rows; a parameter with three channels adds three
        /// rows that share the same SessionId and ParameterIdentifier.
        /// </summary>
        public override void Add(Parameter parameter)
        {
            foreach (var channel in parameter.Channels)
            {
                // Values are positional and must follow the column order declared in the
                // constructor. DataType is first narrowed to byte, and DataSource is cast to int,
                // before both are stored under the byte-typed columns.
                Rows.Add(new object[]
                         {
                             parameter.SessionId,
                             channel.Id,
                             channel.Name,
                             (int)(byte) channel.DataType,
                             (int) channel.DataSource,
                             channel.Interval,
                             parameter.Identifier
                         });
            }
        }
    }
}
