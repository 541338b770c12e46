using System;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Maps raw values to text labels; a value with no label shows DefaultValue.
    /// </summary>
    public class TextConversion : ConversionBase
    {
        public TextConversion(string name, string units, string formatString, string defaultValue)
            : this(name, units, formatString, Array.Empty<double>(), Array.Empty<string>(), defaultValue)
        {
        }

        public TextConversion(string name, string units, string formatString, double[] values, string[] stringValues, string defaultValue)
            : base(name, units, formatString)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            if (stringValues == null)
            {
                throw new ArgumentNullException(nameof(stringValues));
            }

            if (values.Length != stringValues.Length)
            {
                throw new ArgumentException("values and stringValues must have the same length");
            }

            Values = values;
            StringValues = stringValues;
            DefaultValue = defaultValue ?? string.Empty;
        }

        public double[] Values { get; internal set; }

        public string[] StringValues { get; internal set; }

        public string DefaultValue { get; internal set; }

        /// <summary>
        /// Numerically a text conversion leaves the value as it is; the labels are looked up by
        /// value in Values/StringValues.
        /// </summary>
        internal override double Calculate(double data)
        {
            return data;
        }

        internal override double CalculateRaw(double data)
        {
            return data;
        }

        internal override ConversionBase CreateCopy()
        {
            return new TextConversion(Name, Units, FormatString, (double[])Values.Clone(), (string[])StringValues.Clone(), DefaultValue);
        }
    }
}
