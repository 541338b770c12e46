/*
 * Holds the composite format strings and fixed fragments used to assemble generated C# source
 * text, either through string.Format or by plain concatenation. Placeholders {0}, {1} and {2} are
 * filled in argument order. None of the strings contains literal braces, so none needs brace
 * escaping when formatted.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl
{
    internal static class CSharpCodeGenerationConstants
    {
        public const string ArgumentListFragmentFormat = ", {0}";
        /// <summary>
        /// With "Gain" as the argument, string.Format yields executionContext.Constants["Gain"],
        /// which is an indexer lookup by constant name.
        /// </summary>
        public const string ConstantAccessorFormat = "executionContext.Constants[\"{0}\"]";
        public const string ExecutionContextExecuteFunctionMethodCallFragment = "executionContext.ExecuteFunction(";
        public const string ExecutionContextIdentifier = "executionContext";
        public const string FdlConditionalExpressionEvaluatorEvaluateMethodCallFormat = "FdlConditionalExpressionEvaluator.Evaluate({0})";
        /// <summary>
        /// Unlike the Call variant, this format has no parentheses, so {0} must supply its own
        /// argument list, for example "(x)".
        /// </summary>
        public const string FdlConditionalExpressionEvaluatorEvaluateMethodFormat = "FdlConditionalExpressionEvaluator.Evaluate{0}";
        public const string FdlCLikeBooleanExpressionEvaluatorEvaluateMethodCallFormat = "FdlCLikeBooleanExpressionEvaluator.Evaluate({0})";
        /// <summary>
        /// With {0}="a", {1}=" + " and {2}="b", this gives "a + b"; any spacing comes from the
        /// operator argument.
        /// </summary>
        public const string InfixOperatorFormat = "{0}{1}{2}";
        public const string IntegerConversionMethodCallFormat = "Convert.ToInt64({0})";
        public const string IntegerConversionMethodFormat = "Convert.ToInt64{0}";
        public const string ListIndexerFormat = "{0}[{1}]";
        /// <summary>
        /// The {2} argument is appended after the closing bracket, so "v", "0" and ".Length" give
        /// v[0].Length.
        /// </summary>
        public const string ListIndexerWithSuffixFormat = "{0}[{1}]{2}";
        public const string MethodCallWithOneArgumentFormat = "{0}({1})";
        public const string MethodCallWithTwoArgumentsFormat = "{0}({1}, {2})";
        public const string MethodCallFragmentFormat = "{0}(";
        public const string SpaceAfterFormat = "{0} ";
        public const string SpaceBeforeAndAfterFormat = " {0} ";
        public const string StringFormat = "\"{0}\"";
        public const string TimestampIdentifier = "timestamp";
        /// <summary>
        /// Equals ArgumentListFragmentFormat formatted with TimestampIdentifier, so all three must
        /// stay consistent if any one changes.
        /// </summary>
        public const string TimestampIdentifierAsArgumentListFragment = ", timestamp";
    }
}
