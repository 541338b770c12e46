using System;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Global constants are two-dimensional.  They may pertain to all lap datasets, and thus appear as "Base Lap" constants;
    /// they may also pertain to single lap datasets.  The same constant name may appear more than once - to explain, a user who processes laps 3, 5, and 9, would see that DriverA did laps 3 and 5, but DriverB did lap 9.
    /// However the user may also process a dataset in which, during session, the driver changed twice - and thus there would be three "driver" constants, with different values.
    /// Hence in most cases both the name AND lap number should be used to uniquely identify a Constant
    /// </summary>
    public class Constant : SessionDataItem
    {
        private string description;
        private string units;
        private string format;

        /// <summary>
        /// Initialises a new instance of the Constant class.
        /// </summary>
        /// <param name="name">The name of the constant.</param>
        /// <param name="value">The string value of the constant.</param>
        /// <param name="description">The description of the constant.</param>
        /// <param name="units">The units of the constant.</param>
        /// <param name="format">The formatting (along the lines of "0.000").</param>
        /// <exception cref="ArgumentException">If name is null or empty, will raise an argument exception.</exception>  
        /// <exception cref="ArgumentException">If value contains an invalid value.</exception> 
        public Constant(string name, string value, string description, string units, string format)
            : base(name, value)
        {
            this.Initialise(description, units, format);
        }

        /// <summary>
        /// Initialises a new instance of the Constant class.
        /// </summary>
        /// <param name="name">The name of the constant.</param>
        /// <param name="value">The value of the constant, as a double.</param>
        /// <param name="description">The description of the constant.</param>
        /// <param name="units">The units of the constant.</param>
        /// <param name="format">The formatting (along the lines of "0.000").</param>
        /// <exception cref="ArgumentException">If name is null or empty, will raise an argument exception.</exception>  
        /// <exception cref="ArgumentException">If value contains an invalid value.</exception>
        public Constant(string name, double value, string description, string units, string format)
            : base(name, value)
        {
            this.Initialise(description, units, format);
        }

        /// <summary>
        /// Initialises a new instance of the Constant class.
        /// </summary>
        /// <param name="name">The name of the constant.</param>
        /// <param name="value">The value of the constant, as a long.</param>
        /// <param name="description">The description of the constant.</param>
        /// <param name="units">The units of the constant.</param>
        /// <param name="format">The formatting (along the lines of "0.000").</param>
        /// <exception cref="ArgumentException">If name is null or empty, will raise an argument exception.</exception>  
        /// <exception cref="ArgumentException">If value contains an invalid value.</exception>
        public Constant(string name, long value, string description, string units, string format)
            : base(name, value)
        {
            this.Initialise(description, units, format);
        }

        /// <summary>
        /// Initialises a new instance of the Constant class.
        /// </summary>
        /// <param name="name">The name of the constant.</param>
        /// <param name="value">The value of the constant, as a DateTime.</param>
        /// <param name="description">The description of the constant.</param>
        /// <param name="units">The units of the constant.</param>
        /// <param name="format">The formatting (along the lines of "0.000").</param>
        /// <exception cref="ArgumentException">If name is null or empty, will raise an argument exception.</exception>  
        /// <exception cref="ArgumentException">If value contains an invalid value.</exception>
        public Constant(string name, DateTime value, string description, string units, string format)
            : base(name, value)
        {
            this.Initialise(description, units, format);
        }

        /// <summary>
        /// Initialises a new instance of the Constant class.
        /// </summary>
        /// <param name="name">The name of the constant.</param>
        /// <param name="value">The value of the constant, as a bool.</param>
        /// <param name="description">The description of the constant.</param>
        /// <param name="units">The units of the constant.</param>
        /// <param name="format">The formatting (along the lines of "0.000").</param>
        /// <exception cref="ArgumentException">If name is null or empty, will raise an argument exception.</exception>  
        /// <exception cref="ArgumentException">If value contains an invalid value.</exception>
        public Constant(string name, bool value, string description, string units, string format)
            : base(name, value)
        {
            this.Initialise(description, units, format);
        }

        /// <summary>
        /// Initialises a new instance of the Constant class.
        /// </summary>
        /// <param name="name">The name of the constant.</param>
        /// <param name="value">The value of the constant.</param>
        /// <param name="description">The description of the constant.</param>
        /// <param name="units">The units of the constant.</param>
        /// <param name="format">The formatting (along the lines of "0.000").</param>
        /// <exception cref="ArgumentException">If name is null or empty, will raise an argument exception.</exception>  
        /// <exception cref="ArgumentException">If value contains an invalid value.</exception>        
        internal Constant(string name, object value, string description, string units, string format)
            : base(name, value)
        {
            this.Initialise(description, units, format);
        }

        /// <summary>
        /// The (optional) description of the constant.
        /// </summary>
        /// <remarks>
        /// May be null.
        /// </remarks>
        public string Description
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// The (optional) units of the constant.
        /// </summary>
        /// <remarks>
        /// May be null.
        /// </remarks>
        public string Units
        {
            get
            {
                return units;
            }
        }

        /// <summary>
        /// The (optional) format of the constant, for formatting purposes (along the lines of "0.000").
        /// </summary>
        /// <remarks>
        /// May be null.
        /// </remarks>
        public string Format
        {
            get
            {
                return this.format;
            }
        }

        /// <summary>
        /// Gets or sets the AdditionalSelector. This value can be used to cache an associated value such as the unit id for global lap constants.
        /// </summary>
        /// <remarks>
        /// May be null
        /// </remarks>
        protected internal int? AdditionalSelector { get; set; }

        /// <summary>
        /// description, units and format are stored as given, so each may be null.
        /// </summary>
        private void Initialise(string description, string units, string format)
        {
            this.description = description;
            this.units = units;
            this.format = format;
        }

        /// <summary>
        /// Returns the string description of the constant.
        /// </summary>
        /// <returns>A string description of the constant.</returns>
        public override string ToString()
        {
            // Null description, units or format are formatted as empty text.
            return base.ToString() + String.Format(" Description {0}, Units {1}, Format {2}", Description, Units, Format);
        }

        /// <summary>
        /// Converts value to a double.
        /// </summary>
        /// <returns>The double value of the constant. If the constant can't be turned into a double, then 0 is returned.
        /// Boolean values are 1 if true, 0 if false.</returns>
        internal double ToDoubleValue()
        {
            // Only double, int, long, string and bool convert. Any other type, such as DateTime,
            // gives 0, and so does an unparsable string. Example: "1.5" gives 1.5 and true gives
            // 1.
            if (this.Value is double)
            {
                return (double)this.Value;
            }
            else if (this.Value is int)
            {
                return Convert.ToDouble((int)this.Value);
            }
            else if (this.Value is long)
            {
                return Convert.ToDouble((long)this.Value);
            }
            else if (this.Value is string)
            {
                double result;

                // TryParse uses the current culture, so "1,5" and "1.5" can parse differently on
                // different machines.
                if (!double.TryParse((string)this.Value, out result))
                {
                    return 0;
                }

                return result;
            }
            else if (this.Value is Boolean)
            {
                return ((bool)this.Value) ? 1 : 0;
            }

            return 0;
        }

        public string ToStringValue()
        {
            if (this.Value is string)
            {
                return (string)this.Value;
            }

            // A null Value throws NullReferenceException here. Non-string values are formatted
            // with the current culture.
            return this.Value.ToString();
        }
    }
}
