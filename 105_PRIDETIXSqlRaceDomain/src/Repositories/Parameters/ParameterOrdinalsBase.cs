/*
 * Finds where each parameter column sits in a result set, once and by name, and exposes those
 * positions as read-only integers so that row-reading code can index columns by position. The
 * positions are fixed at construction and match only readers whose result set has the same column
 * layout.
 */
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
	/// <summary>
	/// Because the constructor is protected, only derived classes can create it, passing in the
	/// reader whose columns are looked up.
	/// </summary>
	internal class ParameterOrdinalsBase
	{
		private readonly int id;
		private readonly int identifier;
		private readonly int name;
		private readonly int description;
		private readonly int lowerLimit;
		private readonly int upperLimit;
		private readonly int offsetValue;
		private readonly int bitMask;
		private readonly int errorMask;
		private readonly int lowerWarningLimit;
		private readonly int upperWarningLimit;
		private readonly int conversionFunctionName;
		private readonly int languageType;
		private readonly int functionCode;
		private readonly int discriminator;

		/// <summary>
		/// GetOrdinal throws IndexOutOfRangeException when a named column is absent, so
		/// construction succeeds only if the result set has all fifteen columns.
		/// </summary>
		protected ParameterOrdinalsBase(IDataRecord reader)
		{
			id = reader.GetOrdinal("ParameterId");
			identifier = reader.GetOrdinal("ParameterIdentifier");
			name = reader.GetOrdinal("ParameterName");
			description = reader.GetOrdinal("ParameterDescription");
			lowerLimit = reader.GetOrdinal("LowerLimit");
			upperLimit = reader.GetOrdinal("UpperLimit");
			offsetValue = reader.GetOrdinal("OffsetValue");
			bitMask = reader.GetOrdinal("BitMask");
			errorMask = reader.GetOrdinal("ErrorMask");
			lowerWarningLimit = reader.GetOrdinal("LowerWarningLimit");
			upperWarningLimit = reader.GetOrdinal("UpperWarningLimit");
			// The column looked up here is "ConversionName", which does not match the field's
			// name.
			conversionFunctionName = reader.GetOrdinal("ConversionName");
			languageType= reader.GetOrdinal("LanguageType");
			functionCode = reader.GetOrdinal("FunctionCode");
			discriminator = reader.GetOrdinal("Discriminator");
		}

		public int Discriminator
		{
			get { return discriminator; }
		}

		public int FunctionCode
		{
			get { return functionCode; }
		}

		public int LanguageType
		{
			get { return languageType; }
		}

		public int ConversionFunctionName
		{
			get { return conversionFunctionName; }
		}

		public int UpperWarningLimit
		{
			get { return upperWarningLimit; }
		}

		public int LowerWarningLimit
		{
			get { return lowerWarningLimit; }
		}

		public int ErrorMask
		{
			get { return errorMask; }
		}

		public int BitMask
		{
			get { return bitMask; }
		}

		public int OffsetValue
		{
			get { return offsetValue; }
		}

		public int UpperLimit
		{
			get { return upperLimit; }
		}

		public int LowerLimit
		{
			get { return lowerLimit; }
		}

		public int Description
		{
			get { return description; }
		}

		public int Name
		{
			get { return name; }
		}

		public int Identifier
		{
			get { return identifier; }
		}

		/// <summary>
		/// Returns the position of the ParameterId column, not the id value; pass it to the
		/// reader's typed getters for each row.
		/// </summary>
		public int Id
		{
			get { return id; }
		}
	}
}
