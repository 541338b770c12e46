// Stand-in for Actipro's SyntaxEditor text framework: drives a lexer over a text buffer, handing out its tokens from the buffer's offset on.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class MergableLexerCoordinator
    {
        private readonly ITextBufferReader reader;
        private readonly IList<IToken> tokens;
        private int index;

        private MergableLexerCoordinator(ITextBufferReader reader, ILexer lexer)
        {
            this.reader = reader;
            tokens = lexer.Tokenize(reader.Text);
            while (index < tokens.Count && tokens[index].EndOffset <= reader.Offset)
                index++;
        }

        public static MergableLexerCoordinator Create(ITextBufferReader reader, ILexer lexer)
        {
            return new MergableLexerCoordinator(reader, lexer);
        }

        /// <summary>The next token, the buffer moved past it; null at the end.</summary>
        public IToken GetNextToken()
        {
            if (index >= tokens.Count)
            {
                reader.Offset = reader.Text.Length;
                return null;
            }
            var token = tokens[index++];
            reader.Offset = token.EndOffset;
            return token;
        }
    }
}
