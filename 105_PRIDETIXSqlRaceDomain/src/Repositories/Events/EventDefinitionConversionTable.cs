using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    /// <summary>
    /// Bulk table of the conversions of event definitions: one row per conversion function name,
    /// keyed by the session and the event definition key. Column order must match Add.
    /// </summary>
    internal class EventDefinitionConversionTable : TypedDataTableBase<EventDefinition>
    {
        public EventDefinitionConversionTable(int capacity) : base("EventDefinitionConversion", capacity)
        {
            this.AddColumns(new List<ColumnNameType>()
                           {
                               new ColumnNameType() {Name = "SessionId", Type = "System.Int32"},
                               new ColumnNameType() {Name = "EventDefinitionKey", Type = "System.Int32"},
                               new ColumnNameType() {Name = "ConversionName", Type = "System.String"},
                           });
        }

        /// <summary>
        /// A definition with no conversion function names adds no rows.
        /// </summary>
        public override void Add(EventDefinition item)
        {
            foreach (var conversionName in item.ConversionFunctionNames)
            {
                Rows.Add(new object[]
                             {
                                 item.SessionId,
                                 item.EventDefinitionId,
                                 conversionName
                             });
            }
        }
    }
}
