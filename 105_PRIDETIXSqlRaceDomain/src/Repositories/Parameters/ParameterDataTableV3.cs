using PRIDETIX.SqlRace.Domain.Extensions;

using System;
using PRIDETIX.SqlRace.Domain.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
	/// <summary>
	/// V3 includes the min/max of the byte order and bit shift range
	/// </summary>
	internal class ParameterDataTableV3 : ParameterDataTableV2
	{
        #region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public ParameterDataTableV3(int capacity)
			: base(capacity)
		{
			// ByteOrder and BitShift take columns 19 and 20, after ApplicationName from V2.
			this.AddColumnMapping(19, new ColumnNameType() { Name = "ByteOrder", Type = typeof(Byte).FullName });
			this.AddColumnMapping(20, new ColumnNameType() { Name = "BitShift", Type = typeof(Int16).FullName });
		}
        #endregion

        #region Protected Methods

		/// <summary>
		/// Add a parameter to the table
		/// </summary>
		/// <param name="parameter">Parameter to be added</param>
		protected override void Add(Parameter parameter)
		{
			// Same order as V2 with ByteOrder and BitShift appended; each row must match the
			// 21-column layout.
			this.Rows.Add(new object[] 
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
                parameter.ApplicationName,
				parameter.ByteOrder,
				parameter.BitShift,
			});
		}

		/// <summary>
		/// Add a parameter to the table
		/// </summary>
		/// <param name="parameter">Parameter to be added</param>
		protected override void Add(VirtualParameter parameter)
		{
			this.Rows.Add(new object[] 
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
                parameter.ApplicationName,
				parameter.ByteOrder,
				parameter.BitShift
			});
		}
        #endregion
	}
}
