// Stand-in for Actipro's SyntaxEditor text framework: a token that a lexer read (id, key, offsets, lexical state, classification).
namespace ActiproSoftware.Text.Lexing
{
    public interface IToken
    {
        int Id { get; }

        string Key { get; }

        int StartOffset { get; }

        int EndOffset { get; }

        int Length { get; }

        TextRange TextRange { get; }

        int LexicalStateId { get; }

        IClassificationType ClassificationType { get; }
    }
}
