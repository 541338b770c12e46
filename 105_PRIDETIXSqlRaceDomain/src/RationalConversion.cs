using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Converts a raw value x with the rational function
    /// (c1·x² + c2·x + c3) / (c4·x² + c5·x + c6).
    /// </summary>
    public class RationalConversion : ConversionBase
    {
        public RationalConversion(string name, string units, string formatString,
            double coefficient1, double coefficient2, double coefficient3,
            double coefficient4, double coefficient5, double coefficient6)
            : base(name, units, formatString)
        {
            Coefficient1 = coefficient1;
            Coefficient2 = coefficient2;
            Coefficient3 = coefficient3;
            Coefficient4 = coefficient4;
            Coefficient5 = coefficient5;
            Coefficient6 = coefficient6;
        }

        public double Coefficient1 { get; }
        public double Coefficient2 { get; }
        public double Coefficient3 { get; }
        public double Coefficient4 { get; }
        public double Coefficient5 { get; }
        public double Coefficient6 { get; }

        /// <summary>
        /// A conversion that returns the raw value unchanged: (0·x² + 1·x + 0) / (0·x² + 0·x + 1).
        /// </summary>
        public static RationalConversion CreateSimple1To1Conversion(string name, string units, string formatString)
        {
            return new RationalConversion(name, units, formatString, 0, 1, 0, 0, 0, 1);
        }

        internal override double Calculate(double data)
        {
            return (Coefficient1 * data * data + Coefficient2 * data + Coefficient3) /
                   (Coefficient4 * data * data + Coefficient5 * data + Coefficient6);
        }

        /// <summary>
        /// Solves (c1 - y·c4)·x² + (c2 - y·c5)·x + (c3 - y·c6) = 0 for x; where two roots exist the
        /// one that converts back to the value is taken.
        /// </summary>
        internal override double CalculateRaw(double data)
        {
            double a = Coefficient1 - data * Coefficient4;
            double b = Coefficient2 - data * Coefficient5;
            double c = Coefficient3 - data * Coefficient6;

            if (a == 0)
            {
                return b == 0 ? double.NaN : -c / b;
            }

            double discriminant = b * b - 4 * a * c;
            if (discriminant < 0)
            {
                return double.NaN;
            }

            double root = Math.Sqrt(discriminant);
            double x1 = (-b + root) / (2 * a);
            double x2 = (-b - root) / (2 * a);
            return Math.Abs(Calculate(x1) - data) <= Math.Abs(Calculate(x2) - data) ? x1 : x2;
        }

        internal override ConversionBase CreateCopy()
        {
            return new RationalConversion(Name, Units, FormatString, Coefficient1, Coefficient2, Coefficient3, Coefficient4, Coefficient5, Coefficient6);
        }
    }
}
