// Stand-in for Actipro's SyntaxEditor parsing framework: the base of a token reader over a text buffer.
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text.Parsing.LLParser.Implementation
{
    public abstract class TokenReaderBase : ITokenReader
    {
        protected TokenReaderBase(ITextBufferReader bufferReader)
        {
            BufferReader = bufferReader;
        }

        public ITextBufferReader BufferReader { get; }

        public bool IsAtEnd => BufferReader.IsAtEnd;

        public IToken Advance() => GetNextToken();

        protected abstract IToken GetNextToken();
    }
}
