/*
 * Builds an in-memory ParameterGroup table that links parameters to their group names, with one
 * row per session, parameter and group.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    internal class ParameterGroupsTable : TypedDataTableBase<ParameterBase>
    {
        public ParameterGroupsTable(int capacity) : base("ParameterGroup", capacity)
        {
            // Columns are declared in the same order that Add fills each row.
            this.AddColumns(new List<ColumnNameType>
            {
                new ColumnNameType
                {
                    Name = "SessionId",
                    Type = "System.Int32"
                },
                new ColumnNameType
                {
                    Name = "ParameterIdentifier",
                    Type = "System.String"
                },
                new ColumnNameType
                {
                    Name = "ParameterGroupName",
                    Type = "System.String"
                }
            });
        }

        public override void Add(ParameterBase parameter)
        {
            // Adds one row per group identifier. A parameter in three groups adds three rows, one
            // with no groups adds none, and repeated group names give repeated rows.
            foreach (string group in parameter.GroupIdentifiers)
            {
                Rows.Add(new object[]
                {
                    parameter.SessionId,
                    parameter.Identifier,
                    group
                });
            }
        }
    }
}
