/*
 * Holds event definitions in a typed in-memory table named "EventDefinition". The constructor
 * declares five columns, and Add writes one row per EventDefinition with its values in that column
 * order.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    internal class EventDefinitionTable : TypedDataTableBase<EventDefinition>
    {
        public EventDefinitionTable(int capacity) : base("EventDefinition", capacity)
        {
            this.AddColumns(new List<ColumnNameType>()
                           {
                               new ColumnNameType() {Name = "SessionId", Type = "System.Int32"},
                               new ColumnNameType() {Name = "EventDefinitionKey", Type = "System.Int32"},
                               new ColumnNameType() {Name = "EventDefintionDescription", Type = "System.String"},
                               new ColumnNameType() {Name = "EventDefinitionPriority", Type = "System.Int16"},
                               new ColumnNameType() {Name = "GroupName", Type = "System.String"},
                           });
        }

        /// <summary>
        /// Row values are positional, so their order must follow the columns declared in the
        /// constructor. Priority goes into an Int16 column and has to fit that range.
        /// </summary>
        public override void Add(EventDefinition item)
        {
            Rows.Add(new object[]
                         {
                             item.SessionId,
                             item.EventDefinitionId,
                             item.Description,
                             item.Priority,
                             item.GroupName
                         });
        }
    }
}
