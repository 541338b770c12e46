/*
 * Treats two doubles as equal when they differ by less than a fixed absolute tolerance, and
 * EventComparer uses this to compare event raw data. Equals uses 0.00001, so 1.000004 and 1.000008
 * (difference 0.000004) match, while 1.0 and 1.00002 do not.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    internal class DoubleComparer : IEqualityComparer<double>
    {
        #region Constants

        private const double Three = 0.001;

        private const double Four = 0.0001;

        private const double Five = 0.00001;

        private const double Six = 0.000001;

        private const double Seven = 0.0000001;
        #endregion

        #region Public Methods and Operators

        public bool Equals(double x, double y)
        {
            return this.EqualsWithPrecision(x, y, Five);
        }

        #endregion

        public int GetHashCode(double obj)
        {
            return obj.GetHashCode();
        }

        #region Methods

        private bool Equals3DigitPrecision(double left, double right)
        {
            return this.EqualsWithPrecision(left, right, Three);
        }

        private bool Equals4DigitPrecision(double left, double right)
        {
            return this.EqualsWithPrecision(left, right, Four);
        }

        /// <summary>
        /// Uses strict less-than, so a difference exactly equal to the precision counts as unequal.
        /// Only the magnitude matters because of Math.Abs, so argument order does not change the
        /// result.
        /// </summary>
        private bool EqualsWithPrecision(double left, double right, double precision)
        {
            return Math.Abs(left - right) < precision;
        }

        #endregion
    }
}
