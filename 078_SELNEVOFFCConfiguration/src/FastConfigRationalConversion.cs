/*
 * Presents a Conversion message whose oneof holds RationalDef as a RationalConversion. The six
 * coefficients are read from the rational definition on every access. Name, Unit and Format come
 * from the shared Conversion fields, and the application name is supplied by the caller.
 */
using SELNEVO.FFC.Configuration.Format.Protobuf;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigRationalConversion : SELNEVO.Configuration.RationalConversion
    {
        private readonly string applicationName;
        private readonly Format.Protobuf.Conversion apbConversion;

        internal FastConfigRationalConversion(string applicationName, Format.Protobuf.Conversion apbConversion)
        {
            this.applicationName = applicationName;
            this.apbConversion = apbConversion;
        }

        public override string ApplicationName
        {
            get => this.applicationName;
        }

        /// <summary>
        /// C1 through C6 all read through RationalDef, which is valid only for the RationalDef case
        /// selected by FastConfigConversion.Of. The values are returned as stored and are never
        /// validated or combined here.
        /// </summary>
        public override double C1
        {
            get => this.apbConversion.RationalDef.C1;
        }

        public override double C2
        {
            get => this.apbConversion.RationalDef.C2;
        }

        public override double C3
        {
            get => this.apbConversion.RationalDef.C3;
        }

        public override double C4
        {
            get => this.apbConversion.RationalDef.C4;
        }

        public override double C5
        {
            get => this.apbConversion.RationalDef.C5;
        }

        public override double C6
        {
            get => this.apbConversion.RationalDef.C6;
        }

        public override string Name
        {
            // Name, Unit and Format sit on the outer Conversion message, outside the oneof, so
            // they read the same way for every conversion kind.
            get => this.apbConversion.Name;
        }

        public override string Unit
        {
            get => this.apbConversion.Unit;
        }

        public override string Format
        {
            get => this.apbConversion.Format;
        }
    }
}
