/*
 * Defines a typed DataTable named "TableConversion" with seven columns. Each TableConversion added
 * to it is flattened into one row per raw/calibrated value pair, and the session id, name, units,
 * format and interpolation flag are repeated on every row.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    internal class TableConversionTable : TypedDataTableBase<TableConversion>
    {
        public TableConversionTable(int capacity)
            : base("TableConversion", capacity)
        {
            // Rows.Add in Add fills cells by position, so this column order must match the order
            // of the values passed there.
            this.AddColumns(new List<ColumnNameType>()
            {
                new ColumnNameType() { Name = "SessionId", Type = "System.Int32" },
                new ColumnNameType() { Name = "ConversionName", Type = "System.String" },
                new ColumnNameType() { Name = "Units", Type = "System.String" },
                new ColumnNameType() { Name = "Format", Type = "System.String" },
                new ColumnNameType() { Name = "IsInterpolated", Type = "System.Boolean" },
                new ColumnNameType() { Name = "RawValue", Type = "System.Double" },
                new ColumnNameType() { Name = "CalibratedValue", Type = "System.Double" }
            });
        }

        public override void Add(TableConversion conversion)
        {
            // The loop length comes from RawValues, and CalibratedValues is read at the same
            // index, so it must be at least as long or an IndexOutOfRangeException follows. Three
            // pairs give three rows; an empty RawValues adds no rows.
            for (int i = 0; i < conversion.RawValues.Length; i++)
            {
                this.Rows.Add(
                    conversion.SessionId,
                    conversion.Name,
                    conversion.Units,
                    conversion.FormatString,
                    conversion.Interpolated,
                    conversion.RawValues[i],
                    conversion.CalibratedValues[i]);
            }
        }
    }
}
