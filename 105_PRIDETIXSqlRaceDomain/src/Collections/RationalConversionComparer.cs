/*
 * Treats two rational conversions as equal when the base comparison agrees and all six
 * coefficients match exactly; hashing uses only the base hash, so equal conversions still hash
 * alike.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
	internal class RationalConversionComparer : ConversionComparerBase, IEqualityComparer<RationalConversion>
	{
		public bool Equals(RationalConversion x, RationalConversion y)
		{
			return base.Equals(x, y) && x.Coefficient1 == y.Coefficient1 && x.Coefficient2 == y.Coefficient2 && x.Coefficient3 == y.Coefficient3 && x.Coefficient4 == y.Coefficient4 && x.Coefficient5 == y.Coefficient5 && x.Coefficient6 == y.Coefficient6;
		}

		public int GetHashCode(RationalConversion obj)
		{
			return base.GetHashCode(obj);
		}
	}
}
