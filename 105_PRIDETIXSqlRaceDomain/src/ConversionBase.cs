using System;

namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// The conversion base refers to the primary object model used by SQLRace for managing and storing parameter Conversions metadata.
	/// </summary>
	public abstract class ConversionBase
	{
        internal abstract double Calculate(double data);
        /// <summary>
        /// Should invert Calculate, so that ConvertToRaw(Convert(x)) returns x within
        /// floating-point precision.
        /// </summary>
        internal abstract double CalculateRaw(double data);
        internal abstract ConversionBase CreateCopy();

		/// <summary>
		/// Initialises a new instance of the ConversionBase class
		/// </summary>
		protected ConversionBase()
		{
		}

		/// <summary>
		/// All three strings are required and length-limited to 150, 50 and 50 characters. The
		/// public setters bypass these checks.
		/// </summary>
		protected ConversionBase(string name, string units, string formatString)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			if (units == null)
			{
				throw new ArgumentNullException("units");
			}
			
			if (formatString == null)
			{
				throw new ArgumentNullException("formatString");
			}

			ValidationHelper.ValidateArgumentLength(name, "name", 150);
            ValidationHelper.ValidateArgumentLength(units, "units", 50);
            ValidationHelper.ValidateArgumentLength(formatString, "formatString", 50);

			Name = name;
			Units = units;
			FormatString = formatString;
		}

		/// <summary>
		/// Gets or sets the parameter conversion name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the parameter conversion engineering units.
		/// </summary>
		public string Units { get; set; } 

		/// <summary>
		/// Gets or sets the parameter conversion format string.
		/// </summary>
		public string FormatString { get; set; }

		/// <summary>
		/// Store id of the conversion and of the session it belongs to.
		/// </summary>
		public int Id { get; set; }

		public int SessionId { get; set; }

		internal double Convert(double rawData)
		{
			return Calculate(rawData);
		}

		internal double ConvertToRaw(double data)
		{
			return CalculateRaw(data);
		}

		public override string ToString()
		{
			return string.Format("Name: {0}, Units: {1}, Format String: {2}", this.Name, this.Units, this.FormatString);
		}
	}
}
