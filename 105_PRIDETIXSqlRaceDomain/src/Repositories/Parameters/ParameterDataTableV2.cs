/*
 * Fills the parameter table with one positional row per parameter or virtual parameter, adding an
 * ApplicationName value after the columns set up by the base table. Each Add override must list
 * its values in exactly the order of the table's columns, since rows are added as plain object
 * arrays.
 */
using PRIDETIX.SqlRace.Domain.Extensions;

using System;
using PRIDETIX.SqlRace.Domain.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    /// <summary>
    /// V2 had an added ApplicationName column
    /// </summary>
    internal class ParameterDataTableV2 : ParameterDataTableBase
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ParameterDataTableV2(int capacity) : base(capacity)
        {
            // The mapping registers the extra ApplicationName column as a string, at the position
            // given by index 18.
            this.AddColumnMapping(18, new ColumnNameType() { Name = "ApplicationName", Type = typeof(String).FullName });
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Add a parameter to the table
        /// </summary>
        /// <param name="parameter">Parameter to be added</param>
        protected override void Add(Parameter parameter)
        {
            // Plain parameters have no code of their own, so they store 0 as the language type and
            // an empty function code, and they are tagged ParameterType.Parameter.
            Rows.Add(new object[] 
			{
				parameter.SessionId,
				parameter.Identifier,
				parameter.Name,
				parameter.Description,
				parameter.MinimumValue,
				parameter.MaximumValue,
				parameter.DataBitMask,
				parameter.ErrorBitmask,
				parameter.WarningMinimumValue,
				parameter.WarningMaximumValue,
				parameter.OffsetValue,
				string.Empty,
				parameter.ConversionFunctionName,
				0, //LanguageType
				string.Empty, //FunctionCode
				ParameterType.Parameter,
                parameter.ApplicationName
			});
        }

        /// <summary>
        /// Add a parameter to the table
        /// </summary>
        /// <param name="parameter">Parameter to be added</param>
        protected override void Add(VirtualParameter parameter)
        {
            // Virtual parameters carry their own language type and function code, and the type
            // column marks them as VirtualParameter.
            Rows.Add(new object[] 
			{
				parameter.SessionId,
				parameter.Identifier,
				parameter.Name,
				parameter.Description,
				parameter.MinimumValue,
				parameter.MaximumValue,
				parameter.DataBitMask,
				parameter.ErrorBitmask,
				parameter.WarningMinimumValue,
				parameter.WarningMaximumValue,
				parameter.OffsetValue,
				string.Empty,
				parameter.ConversionFunctionName,
				parameter.LanguageType,
				parameter.FunctionCode,
				ParameterType.VirtualParameter,
                parameter.ApplicationName
			});
        }
        #endregion
    }
}
