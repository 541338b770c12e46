/*
 * Presents a Conversion message whose oneof holds FormulaDef as a FormulaConversion. Name, Unit
 * and Format come from the shared Conversion fields, and Formula comes from the formula
 * definition.
 */
using SELNEVO.FFC.Configuration.Format.Protobuf;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigFormulaConversion : SELNEVO.Configuration.FormulaConversion
    {
        private readonly string applicationName;
        private readonly Format.Protobuf.Conversion apbConversion;

        internal FastConfigFormulaConversion(string applicationName, Format.Protobuf.Conversion apbConversion)
        {
            this.applicationName = applicationName;
            this.apbConversion = apbConversion;
        }

        public override string ApplicationName
        {
            get => this.applicationName;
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

        public override string Formula
        {
            // Valid only for the FormulaDef case, which FastConfigConversion.Of guarantees when it
            // creates this type.
            get => this.apbConversion.FormulaDef.Formula;
        }
    }
}
