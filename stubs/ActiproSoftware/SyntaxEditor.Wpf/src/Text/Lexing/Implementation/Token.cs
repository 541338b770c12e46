// Stand-in for Actipro's SyntaxEditor text framework: the token the dynamic lexer makes.
namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class Token : IToken
    {
        public Token(int id, string key, int startOffset, int length, int lexicalStateId, IClassificationType classificationType)
        {
            Id = id;
            Key = key;
            StartOffset = startOffset;
            Length = length;
            LexicalStateId = lexicalStateId;
            ClassificationType = classificationType;
        }

        public int Id { get; }

        public string Key { get; }

        public int StartOffset { get; }

        public int Length { get; }

        public int EndOffset => StartOffset + Length;

        public TextRange TextRange => new TextRange(StartOffset, EndOffset);

        public int LexicalStateId { get; }

        public IClassificationType ClassificationType { get; }
    }
}
