/*
 * Turns parameters into positional rows of 16 values each, with the rdaEncoder delegate computing
 * one column from the whole parameter. The two Add overloads must keep the same value order,
 * because each position maps to a table column.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    internal class ParameterDataTable : ParameterDataTableBase
    {
        /// <summary>
        /// Supplied by the caller and called once per row; its string fills the slot after
        /// OffsetValue.
        /// </summary>
        private readonly Func<ParameterBase, string> rdaEncoder;

        public ParameterDataTable(int capacity, Func<ParameterBase, string> rdaEncoder) : base(capacity)
        {
            this.rdaEncoder = rdaEncoder;
        }

        /// <summary>
        /// A plain parameter fills the language and function code slots, which VirtualParameter
        /// uses, with 0 and an empty string; the last value tags the row kind.
        /// </summary>
        protected override void Add(Parameter parameter)
        {
            Rows.Add(new object[]
                    {parameter.SessionId, parameter.Identifier, parameter.Name, parameter.Description, parameter.MinimumValue,
                    parameter.MaximumValue, parameter.DataBitMask, parameter.ErrorBitmask, parameter.WarningMinimumValue,
                    parameter.WarningMaximumValue, parameter.OffsetValue, rdaEncoder(parameter), parameter.ConversionFunctionName,
                    0, string.Empty, Enumerators.ParameterType.Parameter});
        }

        protected override void Add(VirtualParameter parameter)
        {
            Rows.Add(new object[]
                    {parameter.SessionId, parameter.Identifier, parameter.Name, parameter.Description, parameter.MinimumValue,
                    parameter.MaximumValue, parameter.DataBitMask, parameter.ErrorBitmask, parameter.WarningMinimumValue,
                    parameter.WarningMaximumValue, parameter.OffsetValue, rdaEncoder(parameter), parameter.ConversionFunctionName,
                    parameter.LanguageType, parameter.FunctionCode, Enumerators.ParameterType.VirtualParameter});
        }
    }
}
