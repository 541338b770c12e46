namespace PRIDETIX.SqlRace.Domain
{
    using System;

    /// <summary>
    /// Session constant valid for single lap.
    /// </summary>
    public class LapConstant : Constant
    {
        /// <summary>Sets constant value as string.</summary>
        /// <param name="lapNumber">Number of the lap to which constant applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        /// <param name="description">Constant description. </param>
        /// <param name="units">Constant units. </param>
        /// <param name="format">Format of the displayed value. </param>
        public LapConstant(short lapNumber, string name, string value, string description, string units, string format)
            : base(name, value, description, units, format)
        {
            // LapNumber reads this selector back, and IsMatching compares on it.
            AdditionalSelector = lapNumber;

            // This check runs only after the base constructor and the assignment above, so base
            // validation of the name and other fields happens first.
            if (lapNumber < 0) throw new ArgumentException("Negative lap number is not allowed.");
        }

        /// <summary>Sets constant value as double.</summary>
        /// <param name="lapNumber">Number of the lap to which constant applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        /// <param name="description">Constant description. </param>
        /// <param name="units">Constant units. </param>
        /// <param name="format">Format of the displayed value.</param>
        public LapConstant(short lapNumber, string name, double value, string description, string units, string format)
            : base(name, value, description, units, format)
        {
            // Stored the same way as in the string overload.
            AdditionalSelector = lapNumber;

            // Validated after the base constructor, as in every overload.
            if (lapNumber < 0) throw new ArgumentException("Negative lap number is not allowed.");
        }

        /// <summary>Sets constant value as long.</summary>
        /// <param name="lapNumber">Number of the lap to which constant applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        /// <param name="description">Constant description. </param>
        /// <param name="units">Constant units. </param>
        /// <param name="format">Format of the displayed value. </param>
        public LapConstant(short lapNumber, string name, long value, string description, string units, string format)
            : base(name, value, description, units, format)
        {
            // Stored the same way as in the string overload.
            AdditionalSelector = lapNumber;

            // Validated after the base constructor, as in every overload.
            if (lapNumber < 0) throw new ArgumentException("Negative lap number is not allowed.");
        }

        /// <summary>Sets constant value as DateTime.</summary>
        /// <param name="lapNumber">Number of the lap to which constant applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        /// <param name="description">Constant description. </param>
        /// <param name="units">Constant units. </param>
        /// <param name="format">Format of the displayed value. </param>
        public LapConstant(short lapNumber, string name, DateTime value, string description, string units, string format)
            : base(name, value, description, units, format)
        {
            // Stored the same way as in the string overload.
            AdditionalSelector = lapNumber;

            // Validated after the base constructor, as in every overload.
            if (lapNumber < 0) throw new ArgumentException("Negative lap number is not allowed.");
        }

        /// <summary>Sets constant value as bool.</summary>
        /// <param name="lapNumber">Number of the lap to which constant applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        /// <param name="description">Constant description. </param>
        /// <param name="units">Constant units. </param>
        /// <param name="format">Format of the displayed value. </param>
        public LapConstant(short lapNumber, string name, bool value, string description, string units, string format)
            : base(name, value, description, units, format)
        {
            // Stored the same way as in the string overload.
            AdditionalSelector = lapNumber;

            // Validated after the base constructor, as in every overload.
            if (lapNumber < 0) throw new ArgumentException("Negative lap number is not allowed.");
        }

        /// <summary>Sets constant value as any object type.</summary>
        /// <param name="lapNumber">Number of the lap to which constant applies. </param>
        /// <param name="name">Constant name. </param>
        /// <param name="value">Constant value. </param>
        /// <param name="description">Constant description. </param>
        /// <param name="units">Constant units. </param>
        /// <param name="format">Format of the displayed value. </param>
        internal LapConstant(short lapNumber, string name, object value, string description, string units, string format)
            : base(name, value, description, units, format)
        {
            // Every public overload runs the same two steps; this one takes an untyped value.
            AdditionalSelector = lapNumber;

            // Validated after the base constructor, as in every overload.
            if (lapNumber < 0) throw new ArgumentException("Negative lap number is not allowed.");
        }

        /// <summary>
        /// This property is left for backwards compatibility. For the newer builds of the library LapConstant.AdditionalSelectorProperty
        /// is recommended.
        /// </summary>
        public short LapNumber => AdditionalSelector.HasValue ? (short)AdditionalSelector.Value : (short)0;

        /// <summary>
        /// Two lap constants count as the same entry when the name and lap number agree, whatever
        /// their values. A LapNumber whose selector is unset reads as 0.
        /// </summary>
        internal override bool IsMatching<T>(T item)
        {
            // Items of any other type, including plain constants, never match.
            if (!(item is LapConstant lapConstant))
            {
                return false;
            }
            // The value is not compared, so a second constant with the same name on the same lap
            // matches the first.
            return Name == (item.Name) && LapNumber == lapConstant.LapNumber;
        }
    }
}
