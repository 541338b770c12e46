using Irony.Parsing;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FDLLanguageConverter
{
    /// <summary>
    /// Grammar of an FDL# formula: one expression of numbers, "$name" channel references,
    /// operators, brackets and function calls. Brackets and commas stay in the tree (the argument list is spelled out rather than built with MakePlusRule, which drops its delimiters) because the
    /// converter writes every token back out. Each node's Tag is set to its parent node as the
    /// parser reduces, which ParentNode reads.
    /// </summary>
    internal sealed class FdlSharpGrammar : Grammar
    {
        public FdlSharpGrammar()
            : base(true)
        {
            var number = new NumberLiteral("Number");
            var identifier = new IdentifierTerminal("identifier", "_:", "$_");

            var program = new NonTerminal("program");
            var statement = new NonTerminal("statement");
            var expression = new NonTerminal("expression");
            var binOpExpression = new NonTerminal("bin_op_expression");
            var binOp = new NonTerminal("bin_op");
            var unaryExpression = new NonTerminal("unary_expression");
            var parenthesizedExpression = new NonTerminal("parenthesized_expression");
            var functionCall = new NonTerminal("function_call");
            var method = new NonTerminal("method");
            var argumentList = new NonTerminal("argument_list");
            var argument = new NonTerminal("argument");

            program.Rule = statement;
            statement.Rule = expression;
            expression.Rule = number | identifier | binOpExpression | unaryExpression | parenthesizedExpression | functionCall;
            binOpExpression.Rule = expression + binOp + expression;
            binOp.Rule = ToTerm("||") | "&&" | "|" | "&" | "==" | "!=" | "<>" | "<" | ">" | "<=" | ">=" | "<<" | ">>" | "+" | "-" | "*" | "/" | "%" | "^";
            unaryExpression.Rule = ToTerm("-") + expression | ToTerm("!") + expression | ToTerm("~") + expression;
            parenthesizedExpression.Rule = ToTerm("(") + expression + ")";
            functionCall.Rule = method + "(" + argumentList + ")" | method + "(" + ")";
            method.Rule = identifier;
            argumentList.Rule = argument | argumentList + "," + argument;
            argument.Rule = expression;

            RegisterOperators(1, "||");
            RegisterOperators(2, "&&");
            RegisterOperators(3, "|");
            RegisterOperators(4, "&");
            RegisterOperators(5, "==", "!=", "<>");
            RegisterOperators(6, "<", ">", "<=", ">=");
            RegisterOperators(7, "<<", ">>");
            RegisterOperators(8, "+", "-");
            RegisterOperators(9, "*", "/", "%");
            RegisterOperators(10, Associativity.Right, "^");
            RegisterBracePair("(", ")");

            MarkTransient(binOp);

            foreach (var nonTerminal in new[] { program, statement, expression, binOpExpression, unaryExpression, parenthesizedExpression, functionCall, method, argumentList, argument })
            {
                nonTerminal.Reduced += (sender, e) =>
                {
                    foreach (var child in e.ResultNode.ChildNodes)
                    {
                        child.Tag = e.ResultNode;
                    }
                };
            }

            Root = program;
        }
    }
}
