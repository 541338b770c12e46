using System;
using System.Globalization;
using System.Linq;

namespace MELRONIX.DataPlatforms.Functions.Services.SECU
{
    /// <summary>
    /// Writes the C# source of a virtual parameter function from an expression tree: parameter
    /// nodes read dataValues[Index], relations and logic give 1 or 0, functions are System.Math's.
    /// </summary>
    public class ExpressionCodeGenerator
    {
        /// <summary>
        /// &lt;c#code&gt; is replaced by a single C# expression that yields a double.
        /// </summary>
        private const string FunctionBoilerPlateCode = @"
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.VirtualParameters;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters.ExpressionTree
{
    public class FunctionTemplate : IVirtualTemplate
    {
        public List<IVirtualInput> Inputs { get; set; }

        public double GetValue(long timestamp, double[] dataValues)
        {
            return <c#code>;
        }
    }
}";

        public string Generate(ExpressionNode code)
        {
            return FunctionBoilerPlateCode.Replace("<c#code>", GenerateExpression(code));
        }

        private static string GenerateExpression(ExpressionNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            switch (node.Kind)
            {
                case "Constant":
                    // "R" with the invariant culture round-trips the double and always uses '.',
                    // e.g. 0.1 gives "0.1".
                    return node.Value.ToString("R", CultureInfo.InvariantCulture);
                case "Parameter":
                    // Index is used as given, with no bounds check here.
                    return $"dataValues[{node.Index}]";
                case "Unary":
                    return GenerateUnary(node.Operator, GenerateExpression(node.Operand));
                case "Binary":
                    return GenerateBinary(node.Operator, GenerateExpression(node.Left), GenerateExpression(node.Right));
                case "Function":
                    // Name is used as it stands, so it has to be a System.Math method, e.g. "Sqrt"
                    // gives Math.Sqrt(x).
                    return $"Math.{node.Name}({string.Join(", ", node.Arguments.Select(GenerateExpression))})";
                default:
                    throw new NotSupportedException($"Unknown expression node kind '{node.Kind}'");
            }
        }

        private static string GenerateUnary(string op, string operand)
        {
            switch (op)
            {
                case "-":
                    return $"(-{operand})";
                case "!":
                    // Logical not: 0 gives 1, any other value gives 0.
                    return $"({operand} == 0 ? 1.0 : 0.0)";
                default:
                    throw new NotSupportedException($"Unknown unary operator '{op}'");
            }
        }

        private static string GenerateBinary(string op, string left, string right)
        {
            switch (op)
            {
                case "+":
                case "-":
                case "*":
                case "/":
                case "%":
                    // Every result is parenthesised so the tree, not C# precedence, sets the
                    // order. For example, * over + gives ((a + b) * c).
                    return $"({left} {op} {right})";
                case "<":
                case "<=":
                case ">":
                case ">=":
                case "==":
                case "!=":
                    // Comparisons give 1.0 or 0.0 because GetValue returns a double.
                    return $"({left} {op} {right} ? 1.0 : 0.0)";
                case "&&":
                case "||":
                    // Any non-zero value counts as true, and C# short-circuits the right side.
                    return $"(({left} != 0) {op} ({right} != 0) ? 1.0 : 0.0)";
                case "^":
                    // ^ means power, not C# XOR: 2 ^ 3 gives Math.Pow(2, 3), which is 8.
                    return $"Math.Pow({left}, {right})";
                default:
                    throw new NotSupportedException($"Unknown binary operator '{op}'");
            }
        }
    }
}
