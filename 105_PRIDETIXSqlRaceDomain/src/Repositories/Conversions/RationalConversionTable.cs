/*
 * Builds an in-memory table named RationalConversion with one row per conversion. Each row holds
 * the session id, name, units, format string and six double coefficients. The constructor declares
 * the ten columns in a fixed order, and Add fills a row by position in that same order.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    internal class RationalConversionTable : TypedDataTableBase<RationalConversion>
    {
        /// <summary>
        /// The capacity is passed straight to the base table along with the table name.
        /// </summary>
        public RationalConversionTable(int capacity)
            : base("RationalConversion", capacity)
        {
            // Column order here must match the value order in Add, because rows are added as plain
            // object arrays by position.
            this.AddColumns(new List<ColumnNameType>
            {
                new ColumnNameType
                {
                    Name = "SessionId",
                    Type = "System.Int32"
                },
                new ColumnNameType
                {
                    Name = "ConversionName",
                    Type = "System.String"
                },
                new ColumnNameType
                {
                    Name = "Units",
                    Type = "System.String"
                },
                new ColumnNameType
                {
                    Name = "Format",
                    Type = "System.String"
                },
                new ColumnNameType
                {
                    Name = "Coefficient1",
                    Type = "System.Double"
                }, 
                new ColumnNameType
                {
                    Name = "Coefficient2",
                    Type = "System.Double"
                },
                new ColumnNameType
                {
                    Name = "Coefficient3",
                    Type = "System.Double"
                },
                new ColumnNameType
                {
                    Name = "Coefficient4",
                    Type = "System.Double"
                },
                new ColumnNameType
                {
                    Name = "Coefficient5",
                    Type = "System.Double"
                },
                new ColumnNameType
                {
                    Name = "Coefficient6",
                    Type = "System.Double"
                }
            });
        }

        public override void Add(RationalConversion conversion)
        {
            // Value order mirrors the column list: Name fills ConversionName and FormatString
            // fills Format. Each call adds exactly one row.
            Rows.Add(new object[]
            {
                conversion.SessionId, 
                conversion.Name,
                conversion.Units,
                conversion.FormatString,
                conversion.Coefficient1,
                conversion.Coefficient2,
                conversion.Coefficient3,
                conversion.Coefficient4,
                conversion.Coefficient5,
                conversion.Coefficient6
            });
        }
    }
}
