using System;

namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// Abstract lap map class.
	/// </summary>
	public abstract class LapMapBase : MapBase
	{
		protected LapMapBase(short lapNumber, string name, string description, string units, string format, string conversionXFunctionName, string conversionValueFunctionName)
			: base(name, description, units, format, conversionXFunctionName, conversionValueFunctionName)
		{
			LapNumber = lapNumber;

			// The number is assigned before this check, but the throw aborts construction, so no
			// instance with a negative lap escapes.
			if (lapNumber < 0)
				{
					throw new ArgumentException("Negative lap number is not allowed.");
				}
		}

		/// <summary>
		/// Lap number for the map to be used for
		/// </summary>
		public short LapNumber
		{
			get;
			private set;
		}
	}
}
