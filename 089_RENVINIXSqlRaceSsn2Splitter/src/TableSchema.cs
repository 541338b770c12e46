/*
 * Holds one table's name and ordered columns, used as the splitter's per-table key.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using PRIDETIX.SqlRace.Common;

namespace RENVINIX.SqlRace.Ssn2Splitter
{
    public class TableSchema
    {
        public string TableName { get; set; }
        public List<ColumnSchema> Columns { get; set; }

    }
}
