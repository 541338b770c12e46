// Stand-in for Actipro's SyntaxEditor text framework: a lexer, splitting text into tokens.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Lexing
{
    public interface ILexer
    {
        IList<IToken> Tokenize(string text);
    }
}
