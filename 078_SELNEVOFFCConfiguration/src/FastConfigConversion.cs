/*
 * Chooses the concrete Conversion wrapper from whichever definition field of the protobuf oneof is
 * set. The chosen type then reads its kind-specific definition, so each wrapper relies on having
 * been created here for the matching case.
 */
using System;

using SELNEVO.Configuration;

namespace SELNEVO.FFC.Configuration
{
    internal static class FastConfigConversion
    {
        public static Conversion Of(string applicationName, Format.Protobuf.Conversion apbConversion)
        {
            // Both arguments must be non-null, and applicationName is checked first when both are
            // null.
            if (applicationName == null)
            {
                throw new ArgumentNullException(nameof(applicationName));
            }
            else if (apbConversion == null)
            {
                throw new ArgumentNullException(nameof(apbConversion));
            }

            switch (apbConversion.DefinitionCase)
            {
                case Format.Protobuf.Conversion.DefinitionOneofCase.RationalDef:
                    return new FastConfigRationalConversion(applicationName, apbConversion);
                case Format.Protobuf.Conversion.DefinitionOneofCase.TextDef:
                    return new FastConfigTextConversion(applicationName, apbConversion);
                case Format.Protobuf.Conversion.DefinitionOneofCase.TableDef:
                    return new FastConfigTableConversion(applicationName, apbConversion);
                case Format.Protobuf.Conversion.DefinitionOneofCase.FormulaDef:
                    return new FastConfigFormulaConversion(applicationName, apbConversion);
                // Any other case throws ArgumentException, and this includes None, where the
                // message has no definition field set.
                default:
                    throw new ArgumentException("Unsupported conversion type: " + apbConversion.DefinitionCase);
            }
        }
    }
}
