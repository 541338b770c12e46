using System;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// FormulaConversion class represents conversion with formula.
    /// </summary>
    public class FormulaConversion : Conversion
    {
        /// <summary>
        /// FormulaConversion constructor
        /// </summary>
        /// <param name="identifier">A string identifier for this conversion. Each conversion which is instantiated associates a different identifier with the conversion</param>
        /// <param name="units">A display-friendly units string</param>
        /// <param name="format">A formatting string for display purposes</param>
        /// <param name="conversion">A string formula to evaluate</param>
        /// <exception cref="ArgumentNullException">If identifier, units, format or conversion is null</exception>
        /// <exception cref="ArgumentException">If identifier or conversion is empty</exception>
        public FormulaConversion(string identifier, string units, string format, string conversion)
            : base(identifier, units, format)
        {
            // These checks run after the base constructor, which already received the same
            // arguments.
            if (string.IsNullOrEmpty(identifier))
            {
                throw (new ArgumentNullException("identifier", "Formula conversion identifier can not be null or empty."));
            }
            if (units == null)
            {
                // The paramName of this exception receives the identifier value, not the argument
                // name.
                throw (new ArgumentNullException(identifier, "Formula conversion unit can not be null."));
            }
            if (format == null)
            {
                throw (new ArgumentNullException(identifier, "Formula conversion format can not be null."));
            }
            if (string.IsNullOrEmpty(conversion))
            {
                // An empty formula is also reported as an ArgumentNullException.
                throw (new ArgumentNullException(identifier, "Formula conversion can not be null or empty."));
            }
            Formula = conversion;
        }

        /// <summary>
        /// Conversion formula
        /// </summary>
        public string Formula { get; private set; }

        private bool Equals(FormulaConversion other)
        {
            // Formula is never null, because the constructor rejects null and empty values.
            return base.Equals(other) && Formula.Equals(other.Formula);
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR, so this is (base * 397) ^ Formula hash.
            return base.GetHashCode() * 397 ^ Formula.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is FormulaConversion && Equals((FormulaConversion)obj);
        }

        public static bool operator ==(FormulaConversion left, FormulaConversion right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(FormulaConversion left, FormulaConversion right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return String.Format("{0}, Formula: {1}", base.ToString(), Formula);
        }
    }
}
