/*
 * Receives semantic events while FDL is parsed. Paired Start and End handlers cover expressions,
 * arguments, argument-list parentheses and array indexers. The Process methods each take a token
 * or expression string, and every method also takes a depth. ProcessExpression alone carries an
 * extra flag about converting to int for some operators.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl;

internal interface IParseState
{
    #region Generic semantic event handling

    void HandleEndOfArgument(int depth);

    void HandleEndOfArgumentListParenthesis(int depth);

    void HandleEndOfArrayIndexer(int depth);

    void HandleEndOfExpression(int depth);

    void HandleStartOfArgument(int depth);

    void HandleStartOfArgumentListParenthesis(int depth);

    void HandleStartOfArrayIndexer(int depth);

    void HandleStartOfExpression(int depth);

    #endregion

    #region Specialized semantic event handling

    void ProcessExpression(string expression, int depth, bool requiresConversionToIntForAppropriateOperators);

    void ProcessOperator(string operatorToken, int depth);

    void ProcessMethodCallIdentifier(string identifierToken, int depth);

    void ProcessNumber(string numberToken, int depth);

    void ProcessReturn(string returnToken, int depth);

    void ProcessVariableIdentifier(string identifierToken, int depth);

    void ProcessUnhandled(string unhandledToken, int depth);

    #endregion
}
