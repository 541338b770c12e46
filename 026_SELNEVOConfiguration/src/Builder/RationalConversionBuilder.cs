/*
 * Describes a rational conversion by six coefficients plus the name, unit and format inherited
 * from ConversionBuilder, all of which stay editable until ConfigurationBuilder copies them into a
 * RationalConversion. The OneToOne factories and the name-only constructor all use the
 * coefficients 0, 1, 0, 0, 0, 1, and ConfigurationBuilder calls OneToOne to add the default
 * conversion an application needs.
 */
namespace SELNEVO.Configuration.Builder
{
    public sealed class RationalConversionBuilder : ConversionBuilder
    {
        /// <summary>
        /// Placeholder that parameters and event definitions use as a conversion name;
        /// ConfigurationBuilder rewrites it to '1to1:' plus the application name, such as
        /// '1to1:Engine', and only that full name is ever registered.
        /// </summary>
        public const string OneToOneConversionName = "1to1";

        /// <summary>
        /// Uses an empty unit and DefaultFormat.
        /// </summary>
        public static RationalConversionBuilder OneToOne(string name)
        {
            return OneToOne(name, "", ConversionBuilder.DefaultFormat);
        }

        public static RationalConversionBuilder OneToOne(string name, string unit, string format)
        {
            return new RationalConversionBuilder(name, unit, format, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0);
        }

        /// <summary>
        /// Uses the same coefficients as OneToOne, so a builder made from a name alone starts with
        /// those values until a caller changes them.
        /// </summary>
        public RationalConversionBuilder(string name) : this(name, "", ConversionBuilder.DefaultFormat, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0)
        {
        }

        public RationalConversionBuilder(string name, string unit, string format, double c1, double c2, double c3, double c4, double c5, double c6) :
            base(name, unit, format)
        {

            this.c1 = c1;
            this.c2 = c2;
            this.c3 = c3;
            this.c4 = c4;
            this.c5 = c5;
            this.c6 = c6;
        }

        private double c1;
        public double C1
        {
            get
            {
                return c1;
            }
            set
            {
                c1 = value;
            }
        }

        private double c2;
        public double C2
        {
            get
            {
                return c2;
            }
            set
            {
                c2 = value;
            }
        }

        private double c3;
        public double C3
        {
            get
            {
                return c3;
            }
            set
            {
                c3 = value;
            }
        }

        private double c4;
        public double C4
        {
            get
            {
                return c4;
            }
            set
            {
                c4 = value;
            }
        }

        private double c5;
        public double C5
        {
            get
            {
                return c5;
            }
            set
            {
                c5 = value;
            }
        }

        private double c6;
        public double C6
        {
            get
            {
                return c6;
            }
            set
            {
                c6 = value;
            }
        }

        /// <summary>
        /// Replaces all six coefficients in one call, with no checks on their values.
        /// </summary>
        public void SetCoeffcients(double c1, double c2, double c3, double c4, double c5, double c6)
        {
            this.c1 = c1;
            this.c2 = c2;
            this.c3 = c3;
            this.c4 = c4;
            this.c5 = c5;
            this.c6 = c6;
        }
    }
}
