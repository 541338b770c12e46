/*
 * Walks an Irony ParseTree with a visitor; TVisitor is contravariant.
 */
using Irony.Parsing;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IParseTreeWalker<in TVisitor>
    {
        void Walk(ParseTree tree, TVisitor visitor);
    }
}
