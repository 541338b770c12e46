/*
 * Supplies an IFdlParseTreeNodeVisitor through its single Create method.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl;

internal interface IFdlToCSharpParseTreeNodeVisitorFactory
{
    IFdlParseTreeNodeVisitor Create();
}
