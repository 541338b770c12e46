/*
 * Turns a user function into the source of a C# class implementing IVirtualTemplate. The
 * constructor normalises the text to one statement that starts with return and ends with ";",
 * collects the $-prefixed names, passes each through the sfdl transformer and gives each distinct
 * result a dataValues index. The relational, bitwise and math transformers then run while names
 * still carry their "$". After that, each name is swapped for its dataValues entry and the result
 * is placed in the GetValue body. SourceIdentifiers lists the names in index order, or holds one
 * fixed-value entry when there are no names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    public class VirtualParameterContext
    {
        private const string CSharpCodePlaceHolder = @"<c#code>";
        private const char Dollar = '$';
        /// <summary>
        /// The converted expression becomes the whole body of GetValue, which reads source values
        /// from dataValues by position.
        /// </summary>
        private const string FunctionBoilerPlateCode = @"
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.VirtualParameters;
        
namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FdlSharp
{
    public class FunctionTemplate : IVirtualTemplate
    {  
        public List<IVirtualInput> Inputs
            {
                get;
                set;
            }

        public double GetValue(long timestamp, double[] dataValues)
        {			
			<c#code>
        }        
    }
}";
        private const string Pattern = @"\$([a-zA-Z0-9:_]*)(?=[ ;\r\n^=|%!?*{}&~+-/()\[\]>><<])";
        private const string PdaTokenReplacementValue = @"dataValues[{0}]";
        private const string Return = "return";
        private const char SemiColon = ';';

        /// <summary>
        /// Maps each transformed name to its "dataValues[i]" text.
        /// </summary>
        private readonly Dictionary<string, string> replacementTokens = new Dictionary<string, string>();
        public VirtualParameterContext(
            string functionCode,
            ITokenTransformer sfdlTokenTransformer,
            ITokenTransformer bitwiseTokenTransformer,
            ITokenTransformer mathFunctionTokenTransformer,
            ITokenTransformer relationalTokenTransformer)
        {
            try
            {
                // ensure function starts with return
                var sanitisedCode = SanitiseFunctionCode(functionCode);
                if (!sanitisedCode.Contains(Return))
                {
                    sanitisedCode = string.Format("{0} {1}", Return, sanitisedCode);
                }

                // ensure ; is the last character
                sanitisedCode = !sanitisedCode.EndsWith(SemiColon.ToString(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal) ? string.Format("{0}{1}", sanitisedCode, SemiColon) : sanitisedCode;

                // process the function - order matters
                var matches = Regex.Matches(sanitisedCode, Pattern);

                var count = 0;
                if (matches.Count > 0)
                {
                    // replace pda references with relevant array/reference versions
                    foreach (var token in matches.Cast<Match>().Select(x => x.Value).OrderByDescending(s => s.Length).Distinct())
                    {
                        var updatedToken = sfdlTokenTransformer.Process(token);
                        // The lookahead stops "$a" from rewriting the head of "$ab", and the
                        // evaluator inserts updatedToken literally, so its "$" is not read as a
                        // substitution.
                        sanitisedCode = Regex.Replace(sanitisedCode, Regex.Escape(token) + "(?![a-zA-Z0-9:_])", m => updatedToken);
                        // Names that transform to the same text share one index and one source
                        // entry.
                        if (!replacementTokens.ContainsKey(updatedToken))
                        {
                            replacementTokens[updatedToken] = string.Format(PdaTokenReplacementValue, count++);
                            // The entry at position i matches dataValues[i], with every "$"
                            // removed.
                            SourceIdentifiers.Add(updatedToken.Replace(Dollar.ToString(System.Globalization.CultureInfo.InvariantCulture), string.Empty));
                        }
                    }
                }
                else
                {
                    // fixed value function
                    SourceIdentifiers.Add(GetFixedValueIdentifier(functionCode));
                }

                // The transformers see names still in "$" form, because the swap to dataValues
                // comes after them; the finders they hold search for that form.
                sanitisedCode = relationalTokenTransformer.Process(sanitisedCode);
                sanitisedCode = bitwiseTokenTransformer.Process(sanitisedCode);
                sanitisedCode = mathFunctionTokenTransformer.Process(sanitisedCode);

                // This swap is made by plain substring replace, longest name first, so one name
                // that prefixes another cannot be partly rewritten.
                var updatedCode = replacementTokens.OrderByDescending(x => x.Key.Length).Aggregate(sanitisedCode, (current, token) => current.Replace(token.Key, token.Value)).Trim();

                // insert into boilerplate code
                FunctionText = FunctionBoilerPlateCode.Replace(CSharpCodePlaceHolder, updatedCode);
            }
            catch (Exception ex)
            {
                // Any failure, including one inside a transformer, leaves as
                // VirtualParameterException with the original message and inner exception.
                throw new VirtualParameterException(ex.Message, ex);
            }
        }

        public string FunctionText { get; }

        public List<string> SourceIdentifiers { get; } = new List<string>();

        private static string GetFixedValueIdentifier(string functionCode)
        {
            // Uses the caller's original text, so a function "3.5" is identified as "#3.5".
            return "#" + functionCode;
        }

        /// <summary>
        /// Removes every standalone "return" keyword, leaving names that contain it intact, then
        /// prepends a single return.
        /// </summary>
        private static string SanitiseFunctionCode(string code)
        {
            // sanitise - just get rid of any return in the header
            code = Regex.Replace(code, @"(?<![A-Za-z0-9:_$])" + Return + @"(?![A-Za-z0-9:_])", string.Empty);
            // "return $a*2" loses its keyword and comes back as "return  $a*2". The lookbehind
            // keeps names such as "$return" unchanged.
            return string.Format("{0} {1}", Return, code);
        }
    }
}
