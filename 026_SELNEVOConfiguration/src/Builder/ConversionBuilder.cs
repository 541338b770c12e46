/*
 * Holds the name, unit and format shared by every kind of conversion builder. The constructor and
 * the setters apply the same checks, so a builder can never hold null for any of the three.
 */
using System;

namespace SELNEVO.Configuration.Builder
{
    public abstract class ConversionBuilder
    {
        protected ConversionBuilder(string name, string unit, string format)
        {
            // The name must be non-empty, and an empty name also raises ArgumentNullException;
            // unit and format may be empty strings but not null.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (unit == null) throw new ArgumentNullException("unit");
            if (format == null) throw new ArgumentNullException("format");
            this.name = name;
            this.unit = unit;
            this.format = format;
        }

        /// <summary>
        /// Format used when a caller supplies none, as by RationalConversionBuilder.OneToOne and
        /// its name-only constructor.
        /// </summary>
        public static readonly string DefaultFormat = "%5.3f";

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("Name");
                name = value;
            }
        }

        private string unit;
        public string Unit
        {
            get
            {
                return unit;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("Unit");
                unit = value;
            }
        }

        private string format;
        public string Format
        {
            get
            {
                return format;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("Format");
                format = value;
            }
        }
    }
}
