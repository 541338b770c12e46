/*
 * Translates an FDL parse tree into C# source text while a traversal calls the Enter and Exit
 * method for each node. Two stacks drive it: parse states, whose top is cached in
 * currentParseState and receives every text fragment, and selected ancestor nodes, which decide
 * how identifiers, return keywords, semicolons, nulls and empty expressions are read. Compound
 * nodes push a parse state on entry; on exit they pop it and hand its finished expression to the
 * enclosing state. The program node must be entered first, because the other handlers use
 * currentParseState. After the program node exits, Result bundles the trimmed code with the
 * collected identifiers, slot count, call count and behaviours.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Behaviours;
    using Irony.Parsing;

    internal sealed class FdlToCSharpParseTreeNodeVisitor : IFdlParseTreeNodeVisitor
    {
        /// <summary>
        /// Any operator missing from this table is emitted unchanged by ConvertToCSharpOperator.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> FdlToCSharpOperatorConversions = new Dictionary<string, string>
        {
            // FDL uses <> for 'not equal to' while C# uses !=
            { "<>", "!=" }
        };

        /// <summary>
        /// Filled with the behaviours of each function call state as its call node exits, then
        /// handed on through Result.
        /// </summary>
        private readonly List<IFunctionBehaviour> functionBehaviours = new();
        /// <summary>
        /// A set, so a constant referenced several times is reported once; Result copies it into a
        /// new list.
        /// </summary>
        private readonly HashSet<string> constantIds;
        /// <summary>
        /// These identifier lists are given by reference to the method call and variable parse
        /// states, and Result passes the same lists on, so whatever those states add is reported.
        /// </summary>
        private readonly List<string> inputParameterIds;

        private readonly List<string> localArrayVariableIds;

        private readonly List<string> localVariableIds;

        /// <summary>
        /// Holds only function call, argument list parenthesis, optional semicolon, return
        /// statement, return expression and variable nodes. Each is pushed on entry and popped on
        /// exit, so the top is the nearest such ancestor of the node being visited.
        /// </summary>
        private readonly Stack<ParseTreeNode> nodeStack;
        private readonly Stack<ILanguageConversionParseState> parseStateStack;
        private readonly IProcessorRegister processorRegister;
        /// <summary>
        /// Matches the top of parseStateStack, except after the final pop, when it still refers to
        /// the popped program state.
        /// </summary>
        private ILanguageConversionParseState currentParseState;

        private string generatedCSharpCode;
        /// <summary>
        /// Incremented only for call states that report IsOtherFunctionCall.
        /// </summary>
        private int numOtherFunctionCalls;
        /// <summary>
        /// Next processor slot number; it also ends up as the total number of slots handed out.
        /// </summary>
        private int numProcessorSlots;
        /// <summary>
        /// Set only when a null node sits directly inside a return expression that is inside a
        /// return statement.
        /// </summary>
        private bool isReturningExplicitNull;

        public FdlToCSharpParseTreeNodeVisitor(IProcessorRegister processorRegister)
        {
            this.processorRegister = processorRegister;

            inputParameterIds = new List<string>();
            localArrayVariableIds = new List<string>();
            localVariableIds = new List<string>();

            nodeStack = new Stack<ParseTreeNode>();
            parseStateStack = new Stack<ILanguageConversionParseState>();

            generatedCSharpCode = string.Empty;

            constantIds = new HashSet<string>();
            isReturningExplicitNull = false;
        }

        /// <summary>
        /// Builds a new result on every read; before ExitProgramNode runs, the code part is still
        /// the empty string.
        /// </summary>
        public FdlFunctionCodeGenerationResult Result =>
            new(generatedCSharpCode, inputParameterIds, localVariableIds, localArrayVariableIds,
                new List<string>(constantIds),
                numProcessorSlots, numOtherFunctionCalls, isReturningExplicitNull, functionBehaviours);

        public void EnterArgumentListParentheses(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "ArgumentListParentheses", depth);

            // The state is notified before the node is pushed; exit reverses this order, popping
            // first and then notifying.
            currentParseState.HandleStartOfArgumentListParenthesis(depth);

            nodeStack.Push(node);
        }

        public void EnterArgumentNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "Argument", depth);

            currentParseState.HandleStartOfArgument(depth);
        }

        public void EnterArrayIndexerNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "ArrayIndexer", depth);

            currentParseState.HandleStartOfArrayIndexer(depth);
        }

        public void EnterAssignmentOperatorNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "AssignmentOperator", depth);
        }

        public void EnterBinOpExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "BinOpExpression", depth);

            var binaryOperationExpressionParseState = new BinaryOperationExpressionParseState(processorRegister, depth);
            PushParseState(binaryOperationExpressionParseState);
        }

        public void EnterConditionalLogicalBinOpExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "ConditionalLogicalBinOpExpression", depth);

            var parseState = new BinaryOperationExpressionParseState(processorRegister, depth);
            PushParseState(parseState);
        }
        
        public void EnterConstantIdentifierNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "ConstantIdentifier", depth);

            var constantName = node.Token.Text;
            // Duplicates are absorbed by the set.
            constantIds.Add(constantName);

            // A constant named X is emitted as executionContext.Constants["X"], so its value is
            // looked up when the generated code runs.
            var processorRegisterValueExpression = $"executionContext.Constants[\"{constantName}\"]";
            currentParseState.ProcessUnhandled(processorRegisterValueExpression, depth);
        }

        public void EnterEvaluateExpressionAsBooleanNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "EvaluateExpressionAsBoolean", depth);

            // The start of the expression is reported to the enclosing state before the boolean
            // state is pushed, so that state also receives the matching end in
            // ExitEvaluateExpressionAsBooleanNode.
            currentParseState.HandleStartOfExpression(depth);

            var parseState = new EvaluateExpressionAsBooleanParseState(depth);
            PushParseState(parseState);
        }

        public void EnterExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "Expression", depth);

            currentParseState.HandleStartOfExpression(depth);
        }
        
        public void EnterFunctionCallNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "FunctionCall", depth);

            // The slot allocator is passed as a delegate, so nested calls draw slot numbers from
            // this visitor's single counter.
            var parseState = new MethodCallParseState(
                processorRegister,
                GetNextProcessorSlotId,
                inputParameterIds,
                depth);
            PushParseState(parseState);

            // Pushed after the state, so an identifier directly beneath is recognised as the
            // called function's name.
            nodeStack.Push(node);
        }

        public void EnterIdentifierNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "Identifier", depth);

            var identifierName = node.Token.Text;
            // Classification relies on the nearest tracked ancestor: a function call means a
            // method name, a variable means a variable name, and anything else, for example
            // argument list parentheses, throws.
            if (PreviousNodeTermIs("function_call"))
            {
                currentParseState.ProcessMethodCallIdentifier(identifierName, depth);
            }
            else if (PreviousNodeTermIs("variable"))
            {
                currentParseState.ProcessVariableIdentifier(identifierName, depth);
            }
            else
            {
                throw new ParseTreeTraversalException("Unable to determine class of identifier '" + identifierName + "'");
            }
        }

        public void EnterLeftBracketTermNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "LeftBracket", depth);

            // Together with the exit handler, which writes the token and another line break, this
            // places the bracket on its own line.
            currentParseState.AppendLine();
        }

        public void EnterNumberNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "Number", depth);

            var number = node.Token.Text;
            currentParseState.ProcessNumber(number, depth);
        }

        public void EnterOptionalExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "OptionalExpression", depth);

            // An empty optional expression directly inside a return emits 0, so a bare return
            // yields a zero result; elsewhere it emits nothing.
            if (!node.ChildNodes.Any())
            {
                if (PositionOfCurrentNodeIsInsideReturnExpression())
                {
                    currentParseState.ProcessNumber("0", depth);
                }
            }
        }

        public void EnterOptionalSemicolonNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "OptionalSemicolon", depth);

            nodeStack.Push(node);
        }

        public void EnterProgramNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "Program", depth);

            var programParseState = new ProgramParseState();
            PushParseState(programParseState);
        }

        public void EnterReturnExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "ReturnExpression", depth);

            // The return expression state is given the enclosing state at construction.
            var returnExpressionParseState = new ReturnExpressionParseState(currentParseState, depth);
            PushParseState(returnExpressionParseState);
            nodeStack.Push(node);
        }

        public void EnterReturnStatementNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "ReturnStatement", depth);

            nodeStack.Push(node);
        }

        public void EnterStatementNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "Statement", depth);

            var numChildNodes = node.ChildNodes.Count;
            // Statements with more than one child are rejected outright rather than translated
            // partially.
            if (numChildNodes > 1)
            {
                throw new ParseTreeTraversalException("More than one child node in a statement, this is unsupported");
            }
        }

        public void EnterUnaryOpExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "UnaryOpExpression", depth);

            var unaryOperationExpressionParseState = new UnaryOperationExpressionParseState(processorRegister, depth);
            PushParseState(unaryOperationExpressionParseState);
        }

        public void EnterUnhandledNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterUnhandledNodeNotificationToTrace(node, depth);
        }

        public void EnterVariableNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "Variable", depth);

            var variableParseState = new VariableParseState(
                currentParseState,
                depth,
                inputParameterIds,
                localVariableIds,
                localArrayVariableIds);
            PushParseState(variableParseState);

            nodeStack.Push(node);
        }
        
        public void EnterNullNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputEnterNodeNotificationToTrace(node, "Null", depth);

            // Only the flag is set here; the replacement text is written in ExitNullNode.
            if (PositionOfCurrentNodeIsInsideReturnExpression())
            {
                isReturningExplicitNull = true;
            }
        }

        public void ExitArgumentListParenthesesNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("ArgumentListParentheses", depth);

            nodeStack.Pop();

            currentParseState.HandleEndOfArgumentListParenthesis(depth);
        }

        public void ExitArgumentNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Argument", depth);

            currentParseState.HandleEndOfArgument(depth);
        }

        public void ExitArrayIndexerNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("ArrayIndexer", depth);

            currentParseState.HandleEndOfArrayIndexer(depth);
        }

        public void ExitAssignmentOperatorNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("AssignmentOperator", depth);
        }

        public void ExitBinOpExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("BinOpExpression", depth);

            // The cast relies on the matching Enter method having pushed this state type; an
            // unbalanced traversal would raise InvalidCastException here.
            var parseState = (BinaryOperationExpressionParseState) PopParseState();
            // The finished binary expression is handed to the state that was current before entry,
            // along with its own int conversion flag.
            currentParseState.ProcessExpression(parseState.ToExpression(), depth, parseState.RequiresConversionToIntForAppropriateOperators);
        }

        public void ExitConditionalLogicalBinOpExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("ConditionalLogicalBinOpExpression", depth);

            var parseState = (BinaryOperationExpressionParseState) PopParseState();
            currentParseState.ProcessExpression(parseState.ToExpression(), depth, parseState.RequiresConversionToIntForAppropriateOperators);
        }

        public void ExitConstantIdentifierNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Constant", depth);
        }

        public void ExitEvaluateExpressionAsBooleanNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("EvaluateExpressionAsBoolean", depth);

            var parseState = (EvaluateExpressionAsBooleanParseState) PopParseState();
            // The boolean state's expression goes up first, then HandleEndOfExpression closes the
            // expression opened in EnterEvaluateExpressionAsBooleanNode.
            currentParseState.ProcessExpression(parseState.ToExpression(), depth, false);
            currentParseState.HandleEndOfExpression(depth);
        }

        public void ExitExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Expression", depth);

            currentParseState.HandleEndOfExpression(depth);
        }

        public void ExitFunctionCallNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("FunctionCall", depth);

            // The call's text is produced before its node is popped; the call counter and
            // behaviours are updated afterwards.
            var parseState = (MethodCallParseState) PopParseState();
            currentParseState.ProcessExpression(parseState.ToExpression(), depth, false);

            nodeStack.Pop();

            if (parseState.IsOtherFunctionCall)
            {
                numOtherFunctionCalls++;
            }

            functionBehaviours.AddRange(parseState.FunctionBehaviours);
        }

        public void ExitIdentifierNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Identifier", depth);
        }

        public void ExitLeftBracketTermNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("LeftBracket", depth);

            var token = node.Token;
            currentParseState.ProcessUnhandled(token.Text, depth);

            currentParseState.AppendLine();
        }

        public void ExitNumberNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Number", depth);
        }

        public void ExitOptionalExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("OptionalExpression", depth);
        }

        public void ExitOptionalSemicolonNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("OptionalSemicolon", depth);

            nodeStack.Pop();

            currentParseState.Append(";");
        }

        public void ExitProgramNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Program", depth);

            var programParseState = (ProgramParseState) PopParseState();
            // Trim strips the surrounding whitespace left by AppendLine calls around statements
            // and brackets.
            generatedCSharpCode = programParseState.Result.Trim();
        }

        public void ExitReturnExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("ReturnExpression", depth);

            nodeStack.Pop();

            PopParseState();
        }

        public void ExitReturnStatementNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("ReturnStatement", depth);

            nodeStack.Pop();
        }

        public void ExitStatementNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Statement", depth);

            currentParseState.AppendLine();
        }

        public void ExitUnaryOpExpressionNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("UnaryOpExpression", depth);

            var unaryOperationExpressionParseState = (UnaryOperationExpressionParseState) PopParseState();
            currentParseState.ProcessExpression(
                unaryOperationExpressionParseState.ToExpression(),
                depth,
                unaryOperationExpressionParseState.RequiresConversionToIntForAppropriateOperators);
        }

        public void ExitUnhandledNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitUnhandledNodeNotificationToTrace(node, depth);

            // Nodes without a token add no text.
            if (node.Token == null)
            {
                return;
            }

            var token = node.Token.Text;
            // A # token is dropped so it never reaches the output.
            if (token == "#")
            {
                // A simple comment, ignore it
                return;
            }

            // Checks run in order: operators, then the return keyword directly under a return
            // statement, then any other token except the semicolon of an optional semicolon, which
            // ExitOptionalSemicolonNode writes itself.
            if (node.IsOperator())
            {
                currentParseState.ProcessOperator(ConvertToCSharpOperator(token), depth);
            }
            else if (NodeIsReturn(node))
            {
                currentParseState.ProcessReturn(token, depth);
            }
            else if (!NodeIsOptionalSemicolon(node))
            {
                if (token == "else")
                {
                    // We need a space between else and the opening bracket
                    token += " ";
                }

                // If we have a string literal, we need to use a verbatim string
                // otherwise path separators for files are stupidly broken
                token = EscapeCSharpString(node.Term, token);

                currentParseState.ProcessUnhandled(token, depth);
            }
        }

        public void ExitVariableNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Variable", depth);

            nodeStack.Pop();

            var variableParseState = (VariableParseState) PopParseState();
            // Variables always pass true for the int conversion flag, unlike function calls and
            // boolean conversions, which pass false.
            currentParseState.ProcessExpression(variableParseState.ToExpression(), depth, true);
        }

        public void ExitNullNode(ParseTreeNode node, int depth)
        {
            FdlParseTreeNodeVisitorDebugging.OutputExitNodeNotificationToTrace("Null", depth);

            var token = node.Token.Text;
            // Only null or NULL produce text; the # case and every other token return without
            // writing anything.
            switch (token)
            {
                case "#":
                    return;
                case "null":
                case "NULL":
                    break;
                default:
                    return;
            }

            // An FDL null is written as double.NaN in the generated code.
            token = "double.NaN";

            // If we have a string literal, we need to use a verbatim string
            // otherwise path separators for files are stupidly broken
            token = EscapeCSharpString(node.Term, token);

            currentParseState.ProcessUnhandled(token, depth);
        }

        private static string ConvertToCSharpOperator(string operatorToken)
        {
            // For example <> becomes != while + is returned as is.
            return FdlToCSharpOperatorConversions.ContainsKey(operatorToken)
                ? FdlToCSharpOperatorConversions[operatorToken]
                : operatorToken;
        }

        private static string EscapeCSharpString(BnfTerm term, string tokenText)
        {
            // A string literal such as "C:\data" becomes @"C:\data", so C# keeps its backslashes
            // literally instead of reading them as escapes.
            if (term.Name == "StringLiteral" && tokenText.StartsWith("\""))
            {
                return "@" + tokenText;
            }

            return tokenText;
        }

        private int GetNextProcessorSlotId()
        {
            // Post-increment returns the current value: the first call yields 0, the second 1, and
            // so on.
            return numProcessorSlots++;
        }

        private bool NodeIsOptionalSemicolon(ParseTreeNode node)
        {
            // Matches only a semi token whose nearest tracked ancestor is the optional semicolon
            // node.
            return PreviousNodeTermIs("semi_opt") && node.Term.Name == "semi";
        }

        private bool NodeIsReturn(ParseTreeNode node)
        {
            // Matches only a return token whose nearest tracked ancestor is the return statement
            // node.
            return PreviousNodeTermIs("return_statement") && node.Term.Name == "return";
        }

        private ILanguageConversionParseState PopParseState()
        {
            var result = parseStateStack.Pop();

            // If this was the only item on the stack, it's the end of the parsing
            // and there is nothing left to peek, and shouldn't try
            if (parseStateStack.Count > 0)
            {
                currentParseState = parseStateStack.Peek();
            }

            return result;
        }

        private bool PositionOfCurrentNodeIsInsideReturnExpression()
        {
            // True only when the top tracked node is a return expression and the one below it is a
            // return statement.
            return PreviousNodeTermsAre("return_expression", "return_statement");
        }

        private bool PreviousNodeTermIs(string term)
        {
            return nodeStack.Count > 0 && nodeStack.Peek().Term.Name == term;
        }

        private bool PreviousNodeTermsAre(params string[] terms)
        {
            // Without this check, Zip would stop at the shorter stack and could report a match on
            // fewer nodes than terms.
            if (nodeStack.Count < terms.Length)
            {
                return false;
            }

            // Zip pairs terms with the stack from the top down: for a stack holding
            // return_expression above return_statement, both pairs match and the result is true.
            return terms.Zip(
                       nodeStack,
                       (term, node) => term == node.Term.Name).All(x => x);
        }

        private void PushParseState(ILanguageConversionParseState parseState)
        {
            parseStateStack.Push(parseState);
            // Every push updates currentParseState, so the handlers always write into the most
            // recently entered state.
            currentParseState = parseState;
        }
    }
}
