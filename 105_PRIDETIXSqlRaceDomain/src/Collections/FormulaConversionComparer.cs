/*
 * Formula conversions are equal when the base comparison passes and the formulas match; hashing
 * uses only the base.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    internal class FormulaConversionComparer : ConversionComparerBase, IEqualityComparer<FormulaConversion>
    {
        public bool Equals(FormulaConversion x, FormulaConversion y)
        {
            return base.Equals(x, y) && x.Formula == y.Formula;
        }

        public new int GetHashCode(FormulaConversion obj)
        {
            return base.GetHashCode(obj);
        }
    }
}
