/*
 * Defines one Parameter table layout shared by both parameter kinds and routes each row to a
 * writer for its type. The constructor registers sixteen columns, each under its
 * ParameterColumnNumber value. Subclasses supply the two protected Add overloads that fill those
 * columns, and the public Add picks the overload from the object's runtime type.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Extensions;
using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    /// <summary>
    /// Mapped DataTable for the Parameter table (maps ParameterSchemaV2)
    /// </summary>
    internal abstract class ParameterDataTableBase : ColumnMappedDataTable<ParameterBase>
    {
        protected abstract void Add(Parameter parameter);

        protected abstract void Add(VirtualParameter parameter);

        /// <summary>
        /// Constructor
        /// </summary>
        protected ParameterDataTableBase(int capacity)
            : base("Parameter", capacity)
        {
            // Each mapping ties a ParameterColumnNumber slot to a column name and a .NET type. RDA
            // is held as a string and both masks as 64-bit integers.
            AddColumnMapping((int) ParameterColumnNumber.SessionId,              new ColumnNameType { Name = "SessionId",             Type = "System.Int32"  });
            AddColumnMapping((int) ParameterColumnNumber.Identifier,             new ColumnNameType { Name = "ParameterIdentifier",   Type = "System.String" });
            AddColumnMapping((int) ParameterColumnNumber.Name,                   new ColumnNameType { Name = "ParameterName",         Type = "System.String" });
            AddColumnMapping((int) ParameterColumnNumber.Description,            new ColumnNameType { Name = "ParameterDescription",  Type = "System.String" });
            AddColumnMapping((int) ParameterColumnNumber.LimitLower,             new ColumnNameType { Name = "LowerLimit",            Type = "System.Double" });
            AddColumnMapping((int) ParameterColumnNumber.LimitUpper,             new ColumnNameType { Name = "UpperLimit",            Type = "System.Double" });
            AddColumnMapping((int) ParameterColumnNumber.BitMask,                new ColumnNameType { Name = "BitMask",               Type = "System.Int64"  });
            AddColumnMapping((int) ParameterColumnNumber.ErrorMask,              new ColumnNameType { Name = "ErrorMask",             Type = "System.Int64"  });
            AddColumnMapping((int) ParameterColumnNumber.WarningLimitLower,      new ColumnNameType { Name = "LowerWarningLimit",     Type = "System.Double" });
            AddColumnMapping((int) ParameterColumnNumber.WarningLimitUpper,      new ColumnNameType { Name = "UpperWarningLimit",     Type = "System.Double" });
            AddColumnMapping((int) ParameterColumnNumber.OffsetValue,            new ColumnNameType { Name = "OffsetValue",           Type = "System.Double" });
            AddColumnMapping((int) ParameterColumnNumber.RDA,                    new ColumnNameType { Name = "RDA",                   Type = "System.String" });
            AddColumnMapping((int) ParameterColumnNumber.ConversionName,         new ColumnNameType { Name = "ConversionName",        Type = "System.String" });
            // LanguageType and FunctionCode hold virtual-parameter data, matching what
            // CreateVirtualParameter in ParameterDalV2 reads back.
            AddColumnMapping((int) ParameterColumnNumber.LanguageType,           new ColumnNameType { Name = "LanguageType",          Type = "System.Byte"   });
            AddColumnMapping((int) ParameterColumnNumber.FunctionCode,           new ColumnNameType { Name = "FunctionCode",          Type = "System.String" });
            // The readers in ParameterDalV2 use this byte to choose between building a Parameter
            // and a VirtualParameter.
            AddColumnMapping((int) ParameterColumnNumber.Discriminator,          new ColumnNameType { Name = "Discriminator",         Type = "System.Byte" });
        }

        public override void Add(ParameterBase parameter)
        {
            // A Parameter goes to the Parameter overload. Anything else, including null, is cast
            // with as and reaches the VirtualParameter overload, arriving as null when it is not a
            // VirtualParameter.
            var parameterBase = parameter as Parameter;
            if (parameterBase != null)
            {
                Add(parameterBase);
            }
            else
            {
                Add(parameter as VirtualParameter);
            }
        }
    }
}
