/*
 * Turns an Irony parse tree into C# source text by walking it depth first. DepthFirstTraversal
 * writes each token's text to the TextWriter as the walk reaches it and yields nodes lazily, so
 * text appears only while the caller enumerates the result. Along the way it rewrites some
 * constructs: `$`-prefixed operands of bitwise operators get Int64 casts, comparisons outside a
 * logical parent get Int64 casts, calls under bitwise operators get UInt32 casts, and `<>` becomes
 * `!=`. It also adds function and `$` argument names to context.Metadata. PureTraversal and
 * FilteredTraversal only yield nodes, and are used here to find operator tokens, operand tokens
 * and names.
 */
namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FDLLanguageConverter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Irony.Parsing;

    /// <summary>
    /// Utility for traversing the parse tree.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Constant for stringComparison not equal to operator.
        /// </summary>
        private const string NotEqualToOperator = "<>";

        /// <summary>
        /// Constant for stringComparison not equal to operator in c#.
        /// </summary>
        private const string CNotEqualToOperator = "!=";

        /// <summary>
        /// Makes a depth first traversal through the parse tree.
        /// </summary>
        /// <param name="startNode">Start node of the parse tree.</param>
        /// <param name="context">csharp language context.</param>
        /// <param name="textWriter">String building output stream.</param>
        /// <param name="convertToDouble">If not numeric convert.</param>
        /// <returns>Next node in the parse tree.</returns>
        internal static IEnumerable<ParseTreeNode> DepthFirstTraversal(
            this ParseTreeNode startNode,
            CSharpContext context,
            TextWriter textWriter,
            bool convertToDouble)
        {
            // The start node is yielded but its own token is never written; only tokens of its
            // children are written, either here or inside a recursive call.
            yield return startNode;

            foreach (var child in startNode.ChildNodes)
            {
                var childTerm = child.Term.ToString();

                if (child.Token != null)
                {
                    var childText = child.Token.Text;

                    // Only integer-looking literals are changed, so C# evaluates them as double.
                    // For example, "2" becomes "2.0" through the 0.0 format, while "2.5" is left
                    // alone because it contains a dot.
                    if (convertToDouble && childTerm == "Number" && child.Token.Text.IndexOf(".", StringComparison.Ordinal) == -1)
                    {
                        childText = $"{Convert.ToDouble(child.Token.Text):0.0}";
                    }

                    // A leading space is written before every token so adjacent tokens stay apart.
                    // For example, tokens a, +, b produce " a + b".
                    textWriter.Write(" " + childText);
                    
                    yield return child;
                }
                else
                {
                    switch (childTerm)
                    {
                        /* statement ::= expression ';'    | embedded_statement   | Error */
                        case "statement":
                            // A statement with any child count other than one writes nothing and
                            // yields none of its nodes.
                            if (child.ChildNodes.Count != 1)
                            {
                                continue;
                            }

                            var statementChildNode = child.ChildNodes[0];
                            var statementChildTerm = statementChildNode.Term.ToString();

                            switch (statementChildTerm)
                            {
                                case "expression":
                                    // The recursion is on the statement node itself, so that node
                                    // is yielded again as the first item of the inner walk.
                                    foreach (var node in child.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }

                                    // Only expression statements get a terminating semicolon;
                                    // embedded statements supply their own text.
                                    textWriter.Write(";");
                                    break;
                                case "embedded_statement":
                                    foreach (var node in child.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }
                                    break;
                                default:
                                    // Enumeration stops here, and whatever text was written before
                                    // the throw stays in the writer.
                                    throw new ParseTreeTraversalException("Unhandled term: " + statementChildTerm);
                            }

                            break;

                        /* bin_op_expression ::= expression * bin_op * expression */
                        case "bin_op_expression":
                            // handle required conversions for the operands
                            var leftOperandNode = child.ChildNodes[0];
                            // Assumes exactly three children (left, operator, right); the operator
                            // child must carry a token.
                            var binaryOperatorNode = child.ChildNodes[1];
                            var rightOperandNode = child.ChildNodes[2];

                            // Finds the operator of the nearest enclosing bin_op_expression. The
                            // loop assigns ParentNode before testing, so the search starts at the
                            // grandparent. An empty parentOperator means no enclosing binary
                            // expression was found.
                            var parent = child.ParentNode;
                            var parentOperator = string.Empty;
                            string binOperator = binaryOperatorNode.Token.Text;

                            while ((parent = parent.ParentNode) != null)
                            {
                                if (parent.Term.ToString() != "bin_op_expression")
                                {
                                    continue;
                                }

                                var pNode = parent.ChildNodes[1];
                                if (pNode != null)
                                {
                                    parentOperator = pNode.Token.Text;
                                }

                                break;
                            }

                            // The binary node is yielded before its operands, keeping the yield
                            // order pre-order.
                            yield return child;
                            // bitOpRegex matches ~, >> and <<. bbinaryOpRegex matches arithmetic
                            // operators. boolOpRegex matches comparisons and &&/||. Match searches
                            // anywhere in the text, so "<<" would also match boolOpRegex through
                            // its "<", which is why the bitwise test comes first.
                            var bitOpRegex = new Regex(@"(~|>{2}|<{2})", RegexOptions.IgnoreCase);
                            var bbinaryOpRegex = new Regex(@"[\+\-\*\/%\^]", RegexOptions.IgnoreCase);
                            var boolOpRegex = new Regex(@"(&{2}|(\|{2})|[>]|[<]|={2}|>=|<=|<>|!=)", RegexOptions.IgnoreCase);

                            // Bitwise and shift branch. It covers &, | and anything containing ~,
                            // >> or <<, which includes <<= and >>=.
                            if (binOperator == "&" || binOperator == "|" || bitOpRegex.Match(binOperator).Success)
                            {
                                // FilteredTraversal stops at a nested bin_op_expression, so an
                                // operand that is itself a binary expression usually yields no
                                // token, and it is then not cast.
                                var leftNodeList = leftOperandNode.FilteredTraversal(new List<string> { "bin_op_expression" });
                                var leftOperand = leftNodeList.FirstOrDefault(x => x.Token != null);
                                var rightNodeList = rightOperandNode.FilteredTraversal(new List<string> { "bin_op_expression" });
                                var rightOperand = rightNodeList.FirstOrDefault(x => x.Token != null);

                                // For example, "$a & 3" is written as " Convert.ToInt64( $a) & 3".
                                // Only the `$`-prefixed side gets the cast.
                                if (leftOperand != null && leftOperand.Token.Text.StartsWith("$", StringComparison.Ordinal))
                                {
                                    textWriter.Write(" Convert.ToInt64(");
                                    // This assignment changes the method parameter, so the true
                                    // value also applies to later sibling children handled in the
                                    // same loop of this call.
                                    convertToDouble = true;

                                    foreach (var node in leftOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }

                                    textWriter.Write(")");
                                }
                                else
                                {
                                    foreach (var node in leftOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }
                                }

                                textWriter.Write(" " + binOperator);
                                // The operator node is yielded after its text is written, which
                                // matches its position in the output.
                                yield return binaryOperatorNode;

                                /* Int64 When Double */
                                if (rightOperand != null && rightOperand.Token.Text.StartsWith("$", StringComparison.Ordinal))
                                {
                                    textWriter.Write(" Convert.ToInt64(");
                                    convertToDouble = true;

                                    foreach (var node in rightOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }

                                    textWriter.Write(")");
                                }
                                else
                                {
                                    // For every operator listed here, false is passed, so integer
                                    // literals on the right stay integral. For example, the 2 in
                                    // "x << 2" is not turned into "2.0".
                                    bool isBitOpExp = (binOperator == ">>") || (binOperator == "<<") || (binOperator == "&")
                                        || (binOperator == "~") || (binOperator == "|") || (binOperator == "&") || (binOperator == "<<=") || (binOperator == ">>=");

                                    foreach (var node in rightOperandNode.DepthFirstTraversal(context, textWriter, !isBitOpExp))
                                    {
                                        yield return node;
                                    }
                                }
                            }
                            else if (parentOperator == "&" || parentOperator == "|" || bitOpRegex.Match(parentOperator).Success || bbinaryOpRegex.Match(parentOperator).Success || string.IsNullOrEmpty(parentOperator))
                            {
                                /* log exp not of type 2 == 2.0 */
                                if (boolOpRegex.Match(binOperator).Success)
                                {
                                    // A comparison or logical operator whose nearest binary
                                    // ancestor is bitwise, arithmetic or absent is wrapped so its
                                    // bool becomes 0 or 1 as a long. For example, a top-level "$a
                                    // > 2" becomes " Convert.ToInt64( $a > 2.0)".
                                    textWriter.Write(" Convert.ToInt64(");
                                    convertToDouble = true;

                                    foreach (var node in leftOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }

                                    // The `<>` form is written as C#'s `!=`; every other operator
                                    // is copied unchanged.
                                    if (binOperator.Equals(NotEqualToOperator))
                                    {
                                        textWriter.Write(" " + CNotEqualToOperator);
                                    }
                                    else
                                    {
                                        textWriter.Write(" " + binOperator);
                                    }

                                    yield return binaryOperatorNode;

                                    foreach (var node in rightOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }

                                    textWriter.Write(")");
                                }
                                else
                                {
                                    // Arithmetic or other non-comparison operators under such a
                                    // parent are written as they are, with the incoming
                                    // convertToDouble flag.
                                    foreach (var node in leftOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }

                                    textWriter.Write(" " + binOperator);
                                    yield return binaryOperatorNode;

                                    foreach (var node in rightOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                    {
                                        yield return node;
                                    }
                                }
                            }
                            else if (boolOpRegex.Match(binOperator).Success)
                            {
                                // A comparison nested under a logical or comparison operator is
                                // only parenthesised, not cast, so it stays a bool operand. For
                                // example, "$a > 1" inside an && becomes "( $a > 1)".
                                textWriter.Write("(");

                                foreach (var node in leftOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                {
                                    yield return node;
                                }

                                textWriter.Write(" " + (binOperator.Equals(NotEqualToOperator) ? CNotEqualToOperator : binOperator));
                                yield return binaryOperatorNode;

                                foreach (var node in rightOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                {
                                    yield return node;
                                }

                                textWriter.Write(")");
                            }
                            else
                            {
                                // Remaining case: non-comparison operators nested under a
                                // comparison or logical parent are copied without casts or
                                // parentheses.
                                foreach (var node in leftOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                {
                                    yield return node;
                                }

                                textWriter.Write(" " + binOperator);
                                yield return binaryOperatorNode;

                                foreach (var node in rightOperandNode.DepthFirstTraversal(context, textWriter, convertToDouble))
                                {
                                    yield return node;
                                }
                            }

                            break;

                        /* function_call ::= method * '(' * argument_list?            *  ')' */
                        case "function_call":
                            // Unlike the binary case, this walk starts at the immediate parent. It
                            // stops at the first bin_op_expression found and tests that node's
                            // operator.
                            var parentNode = child.ParentNode;
                            bool isUnsignedInt32 = false;
                            // The character class includes & and |, so && and || also match. A
                            // call under a logical operator is therefore wrapped in a UInt32 cast
                            // as well.
                            var bitOp = new Regex(@"([&|~]|>{2}|<{2})", RegexOptions.IgnoreCase);
                            while ((parentNode != null))
                            {
                                if (parentNode.Term.ToString() == "bin_op_expression")
                                {
                                    isUnsignedInt32 = bitOp.Match(parentNode.ChildNodes[1].Token.Text).Success;
                                    break;
                                }

                                parentNode = parentNode.ParentNode;
                            }

                            if (isUnsignedInt32)
                            {
                                textWriter.Write(" Convert.ToUInt32(");
                                foreach (var node in child.DepthFirstTraversal(context, textWriter, convertToDouble))
                                {
                                    yield return node;
                                }

                                textWriter.Write(")");
                            }
                            else
                            {
                                foreach (var node in child.DepthFirstTraversal(context, textWriter, convertToDouble))
                                {
                                    yield return node;
                                }
                            }

                            // The name is the first token under the call's first child. It is read
                            // after the call's text is written, and First throws if that subtree
                            // has no token.
                            var functionNode = child.ChildNodes[0].PureTraversal().First(x => x.Token != null);
                            var functionName = functionNode.Token.Text;
                            // One functionName entry is appended per call visited; nested calls
                            // each add their own entry.
                            context.Metadata.Add(new KeyValuePair<string, string>("functionName", functionName));
                            break;

                        /* argument_list ::= argument |              argument_list * ',' * argument  */
                        /* argument ::= expression     |                          ref * expression          */
                        case "argument":
                            // The argument's text is written before any metadata is gathered, so
                            // the output order does not depend on the lookup below.
                            foreach (var node in child.DepthFirstTraversal(context, textWriter, convertToDouble))
                            {
                                yield return node;
                            }

                            // The lookup for an enclosing function_call starts at the grandparent,
                            // because the loop assigns ParentNode before testing. It stops at the
                            // first match.
                            var argchildParent = child.ParentNode;
                            
                            var argFunction = false;
                            
                            while ((argchildParent = argchildParent.ParentNode) != null)
                            {
                                if (argchildParent.Term.ToString() != "function_call")
                                {
                                    continue;
                                }

                                argFunction = true;

                                break;
                            }

                            if (argFunction)
                            {
                                // PureTraversal yields every node under the argument's first
                                // child, tokens and non-tokens alike, so the nested-call test
                                // below sees the whole subtree.
                                var argumentNodes = child.ChildNodes[0].PureTraversal();

                                /* If the argument is a simple variable it is added as argumentName, otherwise it doesnt take part */
                                if (!argumentNodes.Any(x => x.Term.ToString() == "function_call" || x.Term.ToString() == "argument"))
                                {
                                    // Every `$`-prefixed token is recorded. For example, "f($a +
                                    // $b)" adds argumentName entries for "$a" and "$b". "f(g($a))"
                                    // adds nothing for f's argument, but g's argument later adds
                                    // "$a".
                                    var nodeList = argumentNodes.Where(tokenNode => tokenNode != null).Where(x => x.Token != null && x.Token.Text.StartsWith("$", StringComparison.Ordinal));

                                    foreach (var argumentNode in nodeList)
                                    {
                                        context.Metadata.Add(new KeyValuePair<string, string>("argumentName", argumentNode.Token.Text));
                                    }
                                }
                            }

                            break;

                        default:
                            /* handle common nodes */
                            foreach (var node in child.DepthFirstTraversal(context, textWriter, convertToDouble))
                            {
                                yield return node;
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Makes a depth first traversal through the parse tree.
        /// </summary>
        /// <param name="startNode">Start node of the parse tree.</param>
        /// <returns>Next node in the parse tree.</returns>
        internal static IEnumerable<ParseTreeNode> PureTraversal(this ParseTreeNode startNode)
        {
            // The start node is yielded even when it is null; the null check only prevents reading
            // children.
            yield return startNode;

            if (startNode != null)
            {
                // The result is a pre-order walk of every descendant. Token children are yielded
                // directly, and non-token children are expanded recursively. Nothing is written to
                // any output.
                foreach (var child in startNode.ChildNodes)
                {
                    /* force further horizontal traversal till a token is encountered */
                    if (child.Token == null)
                    {
                        /* traverse till a token is found */
                        foreach (var node in child.PureTraversal())
                        {
                            yield return node;
                        }
                    }
                    else
                    {
                        yield return child;
                    }                    
                }
            }
        }

        /// <summary>
        /// Makes a depth first traversal through the parse tree.
        /// </summary>
        /// <param name="startNode">Start node of the parse tree.</param>
        /// <param name="filteredList">List of token to break traversal upon finding.</param>
        /// <returns>Next node in the parse tree.</returns>
        internal static IEnumerable<ParseTreeNode> FilteredTraversal(this ParseTreeNode startNode, List<string> filteredList)
        {
            // Same order as PureTraversal, but at the start node's own level it stops at the first
            // non-token child whose term is in filteredList. That child and all later siblings are
            // dropped.
            yield return startNode;

            if (startNode != null)
            {
                foreach (var child in startNode.ChildNodes)
                {
                    /* force further horizontal traversal till a token is encountered */
                    if (child.Token == null)
                    {
                        // The filter applies only to direct children; deeper levels are walked by
                        // PureTraversal without it. For example, children "(" then
                        // bin_op_expression yield the start node and "(" only.
                        if (filteredList.Contains(child.Term.ToString()))
                        {
                            break;
                        }

                        /* traverse till a token is found */
                        foreach (var node in child.PureTraversal())
                        {
                            yield return node;
                        }
                    }
                    else
                    {
                        yield return child;
                    }
                }
            }
        }
    }
}
