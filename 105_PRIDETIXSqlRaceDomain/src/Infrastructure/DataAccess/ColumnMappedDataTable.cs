using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    /// <summary>
    /// A typed table for bulk copy whose columns each map to a column position of the destination
    /// table. Columns are added in mapping order, so rows must give their values in that order.
    /// </summary>
    public abstract class ColumnMappedDataTable<T> : TypedDataTableBase<T>
    {
        protected ColumnMappedDataTable(string name, int capacity) : base(name, capacity)
        {
        }

        /// <summary>
        /// Each mapping pairs a column name of this table (Key) with the position of the
        /// destination column it is copied into (Value).
        /// </summary>
        internal List<KeyValuePair<string, int>> ColumnMappings { get; } = new List<KeyValuePair<string, int>>();

        internal void AddColumnMapping(int destinationOrdinal, ColumnNameType column)
        {
            this.AddColumn(column);
            ColumnMappings.Add(new KeyValuePair<string, int>(column.Name, destinationOrdinal));
        }
    }
}
