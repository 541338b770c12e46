/*
 * Holds text conversions in a typed data table named TextConversion, turning each conversion into
 * one row per value. The session id, name, units, format and default value repeat on every row,
 * each paired with one raw value and its string.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    internal class TextConversionTable : TypedDataTableBase<TextConversion>
    {
        public TextConversionTable(int capacity)
            : base("TextConversion", capacity)
        {
            this.AddColumns(new List<ColumnNameType>
                                {
                                    new ColumnNameType {Name = "SessionId", Type = "System.Int32"},
                                    new ColumnNameType {Name = "ConversionName", Type = "System.String"},
                                    new ColumnNameType {Name = "Units", Type = "System.String"},
                                    new ColumnNameType {Name = "Format", Type = "System.String"},
                                    new ColumnNameType {Name = "DefaultValue", Type = "System.String"},
                                    new ColumnNameType {Name = "RawValue", Type = "System.Double"},
                                    new ColumnNameType {Name = "StringValue", Type = "System.String"}
                                });
        }

        public override void Add(TextConversion conversion)
        {
            // Values and StringValues are read at the same index, so StringValues needs at least
            // as many entries as Values. A conversion with no values adds no rows, and one with
            // three values gives three rows.
            for (int i = 0; i < conversion.Values.Length; i++)
            {
                // The order of this array must match the column order set in the constructor.
                Rows.Add(new object[]
                             {
                                 conversion.SessionId,
                                 conversion.Name,
                                 conversion.Units,
                                 conversion.FormatString,
                                 conversion.DefaultValue,
                                 conversion.Values[i],
                                 conversion.StringValues[i]
                             });
            }
        }
    }
}
