/*
 * Presents a Conversion message whose oneof holds TableDef as a TableConversion. The raw and
 * calibrated value lists and the Interpolated flag come from the table definition. Name, Unit and
 * Format come from the shared Conversion fields.
 */
using System.Linq;

using SELNEVO.FFC.Configuration.Format.Protobuf;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigTableConversion : SELNEVO.Configuration.TableConversion
    {
        private readonly string applicationName;
        private readonly Format.Protobuf.Conversion apbConversion;

        internal FastConfigTableConversion(string applicationName, Format.Protobuf.Conversion apbConversion)
        {
            this.applicationName = applicationName;
            this.apbConversion = apbConversion;
        }

        public override string ApplicationName
        {
            get => this.applicationName;
        }

        public override double[] RawValues
        {
            // ToArray allocates a new array on every access, so changing the returned array never
            // changes the message. The two arrays are copied separately, and their lengths are not
            // compared.
            get => this.apbConversion.TableDef.RawValues.ToArray();
        }

        public override double[] CalibratedValues
        {
            get => this.apbConversion.TableDef.CalibratedValues.ToArray();
        }

        public override bool Interpolated
        {
            // Returned exactly as the table definition stores it.
            get => this.apbConversion.TableDef.Interpolated;
        }

        public override string Name
        {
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
