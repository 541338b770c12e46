/*
 * Collects settings for a parameter whose raw values pass through a rational conversion, starting
 * from unscaled coefficients and a default format string. BuildParameter derives the identifier,
 * creates a conversion named after it, and hands every collected setting plus the given channels
 * to the Parameter constructor, which performs the final checks.
 */
using System;
using System.Collections.Generic;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     A rational parameter builder transforms raw values via polynomial fit using user-defined coefficients.
    /// </summary>
    public sealed class RationalParameterBuilder : ParameterBuilder<RationalParameterBuilder>
    {
        private RationalCoefficients coefficients = RationalCoefficients.Unscaled;

        public RationalParameterBuilder(ISessionBuilder sessionBuilder, string group, string name, Range physicalRange)
            : base(sessionBuilder, group, name)
        {
            if (physicalRange == null)
            {
                throw new ArgumentNullException("physicalRange", "physicalRange cannot be null");
            }
            this.physicalRange = physicalRange;
            // Default format, kept unless Format is called on the builder.
            format = "%5.2f";
        }

        /// <summary>
        ///     Polynomial fit coefficients to transform raw values into calibrated values (default {@link
        ///     ZenteRixSessionApi.RationalCoefficients#Unscaled})
        /// </summary>
        /// <param name="coefficients">Rational conversion coefficients</param>
        /// <returns>This parameter builder</returns>
        public RationalParameterBuilder Coefficients(RationalCoefficients coefficients)
        {
            if (coefficients == null)
            {
                throw new ArgumentNullException("coefficients",
                    "coefficients cannot be null, but can be RationalCoefficients.Unscaled");
            }
            this.coefficients = coefficients;
            return this;
        }

        protected override string GetFormat()
        {
            return format;
        }

        protected override Range GetPhysicalRange()
        {
            return physicalRange;
        }

        private Conversion CreateConversion(string parameterIdentifier)
        {
            // Uses RationalCoefficients value equality, so any set equal to (0, 1, 0, 0, 0, 1) is
            // tagged 1TO1, not only the shared Unscaled instance.
            string kind = (coefficients == RationalCoefficients.Unscaled) ? "1TO1" : "SCALED";

            // With no explicit identifier, name Speed and group Car give identifier Speed:Car and
            // conversion identifier CONV_1TO1_Speed:Car.
            return new RationalConversion("CONV_" + kind + "_" + parameterIdentifier, units, GetFormat(), coefficients);
        }

        protected internal override Parameter BuildParameter(ICollection<Channel> channels)
        {
            string ident = GetIdentifier();
            Conversion conversion = CreateConversion(ident);
            // The warning range falls back to the physical range when none was set on the builder.
            return new Parameter(group, ident, name, description, subGroups, byteOrder, GetPhysicalRange(),
                GetWarningRange(), operations, conversion, channels);
        }
    }
}
