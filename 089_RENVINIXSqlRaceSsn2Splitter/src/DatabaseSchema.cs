using System.Collections.Generic;

namespace RENVINIX.SqlRace.Ssn2Splitter
{
    /// <summary>
    /// A database schema
    /// </summary>
    public class DatabaseSchema
    {
        /// <summary>
        /// Keeps the caller's dictionary itself rather than a copy, so later changes by the caller
        /// show through Tables.
        /// </summary>
        public DatabaseSchema(Dictionary<TableSchema,int> tables)
        {
            Tables = tables;
        }

        /// <summary>
        /// Gets the collection of Tablenames
        /// </summary>
        public Dictionary<TableSchema, int> Tables { get; }
    }
}
