/*
 * Builds and parses the text identifiers of derived parameters. An identifier is a source
 * identifier, then a ':Transform=' or ':Model=' marker with the service name, then name=value
 * argument pairs, e.g. Acceleration_X:Transform=LowPassFilter:Frequency=1,Order=1, ending in a
 * comma. The two ConstructParameterIdentifier overloads pass transform or model metadata into one
 * shared formatter. The two Deconstruct methods first test for their marker with IsTransform or
 * IsModel, then a shared parser splits the text back into source identifier, service name and
 * argument values. Argument names are written but never read back, so values come back by position
 * only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using PRIDETIX.SqlRace.DataServices.Interfaces;

namespace PRIDETIX.SqlRace.DataServices
{
    internal class DataServiceIdentifierBuilder
    {
        /// <summary>
        /// IsTransform and IsModel look for these markers anywhere in the identifier to tell the
        /// two kinds apart.
        /// </summary>
        private const string TransformAppendText = ":Transform=";
        private const string ModelAppendText = ":Model=";

        public static string ConstructParameterIdentifier(string modelOutputParameterIdentifier, IModelMetadata model, double[] modelArgs)
        {
            return Construct(modelOutputParameterIdentifier, model.Name, ModelAppendText, model.ModelArguments, modelArgs);
        }

        public static string ConstructParameterIdentifier(string sourceIdentifier, ITransformMetadata transform, double[] transformArgs)
        {
            return Construct(sourceIdentifier, transform.Name, TransformAppendText, transform.TransformArguments, transformArgs);
        }
        
        /// <summary>
        /// Values are matched to definitions by index, so args must hold at least as many entries
        /// as argumentDefinitions or indexing throws. Extra values are left out. With no
        /// definitions the result ends with the ':' after the name.
        /// </summary>
        private static string Construct(string parameter, string name, string key, IList<ArgumentDefinition> argumentDefinitions, IList<double> args)
        {
            StringBuilder builder = new StringBuilder(string.Format("{0}{1}{2}:", parameter, key, name));
            for (int i = 0; i < argumentDefinitions.Count; ++i)
            {
                // Invariant culture writes 3.1415 with a '.', never as 3,1415, which the parser
                // would split on the comma. Deconstruct parses with the same culture.
                builder.AppendFormat(CultureInfo.InvariantCulture, "{0}={1},", argumentDefinitions[i].Name, args[i]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns the source identifier and fills in the model name and argument values. When the
        /// text has no ':Model=', all three come back null.
        /// </summary>
        public static string DeconstructModelParameterIdentifier(string identifier, out string model, out double[] modelArgs)
        {
            if (!IsModel(identifier))
            {
                modelArgs = null;
                model = null;
                return null;
            }
            return Deconstruct(identifier, out model, out modelArgs);
        }
        
        public static string DeconstructTransformParameterIdentifier(string identifier, out string transform, out double[] transformArgs)
        {
            if (!IsTransform(identifier))
            {
                transform = null;
                transformArgs = null;
                return null;
            }
            return Deconstruct(identifier, out transform, out transformArgs);
        }

        /// <summary>
        /// Sections are read by position after splitting on ':', so a source identifier that itself
        /// contains ':' would shift them. Empty input gives an empty source identifier, an empty
        /// name and an empty argument array.
        /// </summary>
        private static string Deconstruct(string input, out string output, out double[] transformArgs)
        {
            output = string.Empty;
            string sourceParameterIdentifier = string.Empty;
            List<double> argumentsList = new List<double>();
            
            //Break up the input string
            //e.g. Acceleration_X:Transform=LowPassFilter:Frequency=1,Order=1

            //In this case its splitting the input on the ":" character, we will have:
            //Acceleration_X
            //Transform=LowPassFilter
            //Frequency=1,Order=1

            string[] identifierSections = input.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (identifierSections.Any())
            {
                char[] equalsSplitChar = new[] {'='};

                
                //Splitting identifierSections on the "=" character for a transform, will give us this:
                //identifierSections[0] = Acceleration_X
                //identifierSections[1] = Transform, LowPassFilter
                //identifierSections[2] = Frequency, 1, Order, 1

                if (identifierSections.Length > 1)
                {
                    // transformParts[0] is the marker word, Transform or Model, and index 1 is the
                    // service name.
                    string[] transformParts = identifierSections[1].Split(equalsSplitChar,
                                                                          StringSplitOptions.RemoveEmptyEntries);
                    
                    // so, the output string will be "LowPassFilter"
                    output = transformParts[1];
                }

                if (identifierSections.Length > 2)
                {
                    // RemoveEmptyEntries drops the empty piece after the trailing comma that
                    // Construct writes.
                    string[] argumentsParts = identifierSections[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    //split "Frequency=3.1415,Order=2" into:
                    //Frequency=3.1415
                    //Order=2

                    if (argumentsParts.Length > 0)
                    {
                        // Pieces with nothing after '=' are dropped here, and argument names are
                        // thrown away.
                        string[][] pairs = argumentsParts.Select(part => part.Split(equalsSplitChar, StringSplitOptions.RemoveEmptyEntries))
                                                            .Where(args => args.Length > 1)
                                                            .ToArray();

                        //the double array transformArgs will contain:
                        // 3.1415
                        // 2
                        foreach (string[] pair in pairs)
                        {
                            double val;
                            // A value that fails to parse is skipped, not stored. Later values
                            // then move up one place, and the array can end up shorter than the
                            // definitions.
                            if (double.TryParse(pair[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
                            {
                                argumentsList.Add(val);
                            }
                        }
                    }
                }

                sourceParameterIdentifier = identifierSections[0];
            }
            
            transformArgs = argumentsList.ToArray();

            return sourceParameterIdentifier;
        }

        public static bool IsTransform(string identifier)
        {
            // This is a plain substring test, so a null identifier throws.
            return identifier.Contains(TransformAppendText);
        }

        public static bool IsModel(string identifier)
        {
            return identifier.Contains(ModelAppendText);
        }
    }
}
