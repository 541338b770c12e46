/*
 * Builds the in-memory TableConversion table with a session id, a conversion name and a binary
 * definition column. An injected serializer packs each conversion into the bytes stored in that
 * column.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    /// <summary>
    /// Mapped DataTable for the TableConversion table (maps TableConversionSchemaV2)
    /// </summary>
    internal class TableConversionTableV2 : TypedDataTableBase<TableConversion>
    {
        private readonly ISerializer<TableConversion> serializer;

        /// <summary>
        /// Constructor
        /// </summary>
        public TableConversionTableV2(int capacity, ISerializer<TableConversion> serializer)
            : base("TableConversion", capacity)
        {
            this.serializer = serializer;

            this.AddColumns(new List<ColumnNameType>
            {
                new ColumnNameType { Name = "SessionId",  Type = "System.Int32"   },
                new ColumnNameType { Name = "ConversionName",  Type = "System.String"   },
                new ColumnNameType { Name = "DefinitionValue",  Type = "System.Byte[]" },
            });
        }
 
        public override void Add(TableConversion conversion)
        {
            // The whole conversion object goes to the serializer, and the resulting bytes fill
            // DefinitionValue. Row values follow the column order declared in the constructor.
            var serializedConversion = serializer.Serialize(conversion);
            Rows.Add(conversion.SessionId, conversion.Name, serializedConversion);
        }
    }
}
