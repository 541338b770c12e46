/*
 * Declares the callback contract for walking an Irony parse tree of FDL source. For each kind of
 * ParseTreeNode there is one Enter method and one matching Exit method, and every callback
 * receives the node together with an int depth. IFdlToCSharpParseTreeNodeVisitorFactory.Create
 * hands out instances of this interface. Result has the same FdlFunctionCodeGenerationResult type
 * that IFdlToCSharpConverter.GenerateCSharpCodeFrom returns.
 */
using Irony.Parsing;

namespace PRIDETIX.SqlRace.Domain.Functions.Fdl;

internal interface IFdlParseTreeNodeVisitor
{
    /// <summary>
    /// The only member that hands anything back, since every Enter and Exit callback returns void.
    /// </summary>
    FdlFunctionCodeGenerationResult Result { get; }

    #region Node enter and exit handling

    /// <summary>
    /// Named without the Node suffix, unlike its partner ExitArgumentListParenthesesNode, so a
    /// search for the pair needs both spellings.
    /// </summary>
    void EnterArgumentListParentheses(ParseTreeNode node, int depth);

    void EnterArgumentNode(ParseTreeNode node, int depth);

    void EnterArrayIndexerNode(ParseTreeNode node, int depth);

    void EnterAssignmentOperatorNode(ParseTreeNode node, int depth);

    void EnterBinOpExpressionNode(ParseTreeNode node, int depth);

    void EnterConditionalLogicalBinOpExpressionNode(ParseTreeNode node, int depth);

    void EnterConstantIdentifierNode(ParseTreeNode node, int depth);

    void EnterEvaluateExpressionAsBooleanNode(ParseTreeNode node, int depth);

    void EnterExpressionNode(ParseTreeNode node, int depth);

    void EnterFunctionCallNode(ParseTreeNode node, int depth);

    void EnterIdentifierNode(ParseTreeNode node, int depth);

    void EnterLeftBracketTermNode(ParseTreeNode node, int depth);

    void EnterNumberNode(ParseTreeNode node, int depth);

    void EnterOptionalExpressionNode(ParseTreeNode node, int depth);

    void EnterOptionalSemicolonNode(ParseTreeNode node, int depth);

    void EnterProgramNode(ParseTreeNode node, int depth);

    void EnterReturnExpressionNode(ParseTreeNode node, int depth);

    void EnterReturnStatementNode(ParseTreeNode node, int depth);

    void EnterStatementNode(ParseTreeNode node, int depth);

    void EnterUnaryOpExpressionNode(ParseTreeNode node, int depth);

    /// <summary>
    /// Its counterparts are ExitUnhandledNode and IParseState.ProcessUnhandled; the latter receives
    /// the token text rather than the ParseTreeNode.
    /// </summary>
    void EnterUnhandledNode(ParseTreeNode node, int depth);

    void EnterVariableNode(ParseTreeNode node, int depth);

    /// <summary>
    /// Placed after EnterVariableNode rather than in name order; its Exit partner, ExitNullNode, is
    /// likewise last.
    /// </summary>
    void EnterNullNode(ParseTreeNode node, int depth);

    /// <summary>
    /// The Exit set has the same (ParseTreeNode, int depth) signature as the Enter set, so the
    /// depth seen on exit can be compared with the depth seen on entry for the same node.
    /// </summary>
    void ExitArgumentListParenthesesNode(ParseTreeNode node, int depth);

    void ExitArgumentNode(ParseTreeNode node, int depth);

    void ExitArrayIndexerNode(ParseTreeNode node, int depth);

    void ExitAssignmentOperatorNode(ParseTreeNode node, int depth);

    void ExitBinOpExpressionNode(ParseTreeNode node, int depth);

    void ExitConditionalLogicalBinOpExpressionNode(ParseTreeNode node, int depth);

    void ExitConstantIdentifierNode(ParseTreeNode node, int depth);

    void ExitEvaluateExpressionAsBooleanNode(ParseTreeNode node, int depth);

    void ExitExpressionNode(ParseTreeNode node, int depth);

    void ExitFunctionCallNode(ParseTreeNode node, int depth);

    void ExitIdentifierNode(ParseTreeNode node, int depth);

    void ExitLeftBracketTermNode(ParseTreeNode node, int depth);

    void ExitNumberNode(ParseTreeNode node, int depth);

    void ExitOptionalExpressionNode(ParseTreeNode node, int depth);

    void ExitOptionalSemicolonNode(ParseTreeNode node, int depth);

    void ExitProgramNode(ParseTreeNode node, int depth);

    void ExitReturnExpressionNode(ParseTreeNode node, int depth);

    void ExitReturnStatementNode(ParseTreeNode node, int depth);

    void ExitStatementNode(ParseTreeNode node, int depth);

    void ExitUnaryOpExpressionNode(ParseTreeNode node, int depth);

    void ExitUnhandledNode(ParseTreeNode node, int depth);

    void ExitVariableNode(ParseTreeNode node, int depth);

    void ExitNullNode(ParseTreeNode node, int depth);

    #endregion
}
