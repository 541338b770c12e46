// Stand-in for Actipro's SyntaxEditor text framework: whether a pattern group's patterns are literal text or regular expressions.
namespace ActiproSoftware.Text.Lexing.Implementation
{
    public enum DynamicLexicalPatternType
    {
        Explicit,
        Regex
    }
}
