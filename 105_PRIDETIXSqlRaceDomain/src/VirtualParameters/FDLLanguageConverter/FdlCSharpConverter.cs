/*
 * Converts FDL text to C# by parsing it with an Irony parser over FdlSharpGrammar and writing the
 * parse tree into a string through a depth-first traversal. The same traversal is given a
 * CSharpContext, whose name/value pairs are then regrouped into one entry per function with its
 * argument names. Parse errors, like any other exception, leave as a VirtualParameterException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Irony.Parsing;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FDLLanguageConverter
{
    internal class FdlCSharpConverter
    {
        private const string FunctionName = "functionName";
        private const string ArgumentName = "argumentName";

        public FdlConversionResult Convert(string fdlCode)
        {
            // Parsing runs on the input wrapped in one pair of parentheses, and error text quotes
            // that wrapped form.
            var expression = $"({fdlCode})";

            var languageParser = new Parser(new FdlSharpGrammar());

            try
            {
                var result = languageParser.Parse(expression);
                if (result.HasErrors())
                {
                    var errors = new StringBuilder();
                    // Each parser message becomes its own line: expression, message, then
                    // location.
                    foreach (var error in result.ParserMessages)
                    {
                        if (errors.Length > 0)
                        {
                            errors.AppendLine();
                        }
                        errors.Append(expression);
                        errors.Append(' ');
                        errors.Append(error.Message);
                        errors.Append(' ');
                        errors.Append(error.Location);
                    }
                    throw new ParseTreeTraversalException(errors.ToString());
                }
                var stringBuilder = new StringBuilder();
                var context = new CSharpContext();
                using (TextWriter writer = new StringWriter(stringBuilder, CultureInfo.InvariantCulture))
                {
                    // ToList enumerates the whole traversal before the builder's text is read.
                    result.Root.DepthFirstTraversal(context, writer, true).ToList();
                    fdlCode = stringBuilder.ToString();
                }

                // After reversing, a functionName pair opens a new entry and each following
                // argumentName joins the latest one; other keys are ignored. For example,
                // [functionName max, argumentName a, argumentName b] gives max with [a, b]. An
                // argumentName before any functionName makes Last throw, and the catch wraps that
                // exception.
                context.Metadata.Reverse();
                var outputMetadata = new List<KeyValuePair<string, List<string>>>();
                foreach (var metadata in context.Metadata)
                {
                    if (metadata.Key == FunctionName)
                    {
                        outputMetadata.Add(new KeyValuePair<string, List<string>>(metadata.Value, new List<string>()));
                    }
                    if (metadata.Key == ArgumentName)
                    {
                        outputMetadata.Last().Value.Add(metadata.Value);
                    }
                }
                return new FdlConversionResult { code = fdlCode, metadata = outputMetadata };
            }
            catch (Exception ex)
            {
                throw new VirtualParameterException(ex.Message, ex);
            }
        }
    }
}
