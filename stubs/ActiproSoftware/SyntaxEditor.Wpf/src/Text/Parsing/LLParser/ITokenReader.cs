// Stand-in for Actipro's SyntaxEditor parsing framework: a reader handing a parser one token after another.
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text.Parsing.LLParser
{
    public interface ITokenReader
    {
        bool IsAtEnd { get; }

        IToken Advance();
    }
}
