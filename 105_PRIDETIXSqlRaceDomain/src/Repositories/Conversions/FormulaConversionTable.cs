/*
 * Builds the in-memory FormulaConversion table. The constructor declares five columns, and Add
 * appends one row for each formula conversion.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    /// <summary>
    /// Mapped DataTable for the FormulaConversion table (maps FormulaConversionSchemaV2)
    /// </summary>
    internal class FormulaConversionTable : TypedDataTableBase<FormulaConversion>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FormulaConversionTable(int capacity)
            : base("FormulaConversion", capacity)
        {
            this.AddColumns(new List<ColumnNameType>
            {
                new ColumnNameType { Name = "SessionId",  Type = "System.Int32"   },
                new ColumnNameType { Name = "ConversionName",  Type = "System.String"   },
                new ColumnNameType { Name = "Units",  Type = "System.String"   },
                new ColumnNameType { Name = "Format",  Type = "System.String"   },
                new ColumnNameType { Name = "Formula",  Type = "System.String"   },
            });
        }
 
        public override void Add(FormulaConversion conversion)
        {
            // Values are positional and must follow the column order declared in the constructor.
            // Name fills ConversionName and FormatString fills Format.
            Rows.Add(conversion.SessionId, conversion.Name, conversion.Units, conversion.FormatString, conversion.Formula);
        }
    }
}
