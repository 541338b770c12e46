using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Compares conversions of any kind: rational and formula conversions with their own
    /// comparers, the other kinds by the fields every conversion has.
    /// </summary>
    internal class ConversionComparer : ConversionComparerBase, IEqualityComparer<ConversionBase>
    {
        private readonly RationalConversionComparer rationalConversionComparer = new RationalConversionComparer();
        private readonly FormulaConversionComparer formulaConversionComparer = new FormulaConversionComparer();

        public new bool Equals(ConversionBase x, ConversionBase y)
        {
            if (x is RationalConversion rationalX && y is RationalConversion rationalY)
            {
                return rationalConversionComparer.Equals(rationalX, rationalY);
            }

            if (x is FormulaConversion formulaX && y is FormulaConversion formulaY)
            {
                return formulaConversionComparer.Equals(formulaX, formulaY);
            }

            return base.Equals(x, y);
        }

        public new int GetHashCode(ConversionBase obj)
        {
            return base.GetHashCode(obj);
        }
    }
}
