using System.Collections.Generic;
using SELNEVO.Configuration.Impl;

namespace SELNEVO.Configuration
{
	/// <summary>
	/// A telemetry conversion.
	/// </summary>
	public abstract class Conversion
	{
		/// <summary>
		/// Gets the conversion name.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Gets the unit of measure.
		/// </summary>
		public abstract string Unit { get; }

		/// <summary>
		/// Gets the format for results of this conversion.
		/// </summary>
		public abstract string Format { get; }

		/// <summary>
		/// Gets the name of the application owning this conversion.
		/// </summary>
		public abstract string ApplicationName { get; }
	}

	/// <summary>
	/// A telemetry conversion of the rational function type.
	/// </summary>
	public abstract class RationalConversion : Conversion
	{
		/// <summary>
		/// Gets constant 1 of the rational function value calculation.
		/// </summary>
		public abstract double C1 { get; }

		/// <summary>
		/// Gets constant 2 of the rational function value calculation.
		/// </summary>
		public abstract double C2 { get; }

		/// <summary>
		/// Gets constant 3 of the rational function value calculation.
		/// </summary>
		public abstract double C3 { get; }

		/// <summary>
		/// Gets constant 4 of the rational function value calculation.
		/// </summary>
		public abstract double C4 { get; }

		/// <summary>
		/// Gets constant 5 of the rational function value calculation.
		/// </summary>
		public abstract double C5 { get; }

		/// <summary>
		/// Gets constant 6 of the rational function value calculation.
		/// </summary>
		public abstract double C6 { get; }

		/// <summary>
		/// Creates an immutable <see cref="RationalConversion"/>.
		/// </summary>
		public static RationalConversion Create(string name, string applicationName, string unit, string format, double c1, double c2, double c3, double c4, double c5, double c6) =>
			new RationalConversionImpl(name, applicationName, unit, format, c1, c2, c3, c4, c5, c6);
	}

	/// <summary>
	/// A telemetry conversion of the text conversion type.
	/// </summary>
	public abstract class TextConversion : Conversion
	{
		/// <summary>
		/// Gets the table mapping raw values to strings.
		/// </summary>
		public abstract IReadOnlyDictionary<double, string> Table { get; }

		/// <summary>
		/// Gets the default text.
		/// </summary>
		public abstract string DefaultValue { get; }

		/// <summary>
		/// Creates an immutable <see cref="TextConversion"/>.
		/// </summary>
		public static TextConversion Create(string name, string applicationName, string unit, string format, IDictionary<double, string> table, string defaultValue) =>
			new TextConversionImpl(name, applicationName, unit, format, table, defaultValue);
	}

	/// <summary>
	/// A telemetry conversion of the table conversion type.
	/// </summary>
	public abstract class TableConversion : Conversion
	{
		/// <summary>
		/// Gets the table of raw values.
		/// </summary>
		public abstract double[] RawValues { get; }

		/// <summary>
		/// Gets the table of calibrated values.
		/// </summary>
		public abstract double[] CalibratedValues { get; }

		/// <summary>
		/// Gets a value indicating whether intermediate values are allowed to be calibrated via interpolation.
		/// </summary>
		public abstract bool Interpolated { get; }

		/// <summary>
		/// Creates an immutable <see cref="TableConversion"/>.
		/// </summary>
		public static TableConversion Create(string name, string applicationName, string unit, string format, double[] rawValues, double[] calibratedValues, bool interpolated) =>
			new TableConversionImpl(name, applicationName, unit, format, rawValues, calibratedValues, interpolated);
	}

	/// <summary>
	/// A telemetry conversion of the formula conversion type.
	/// </summary>
	public abstract class FormulaConversion : Conversion
	{
		/// <summary>
		/// Gets the formula (expression) to evaluate for conversion.
		/// </summary>
		public abstract string Formula { get; }

		/// <summary>
		/// Creates an immutable <see cref="FormulaConversion"/>.
		/// </summary>
		public static FormulaConversion Create(string name, string applicationName, string unit, string format, string formula) =>
			new FormulaConversionImpl(name, applicationName, unit, format, formula);
	}
}
