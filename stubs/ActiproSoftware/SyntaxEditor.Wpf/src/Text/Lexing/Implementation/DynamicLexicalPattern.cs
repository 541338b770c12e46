// Stand-in for Actipro's SyntaxEditor text framework: one pattern of a pattern group.
namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class DynamicLexicalPattern
    {
        public DynamicLexicalPattern(string pattern)
        {
            Pattern = pattern;
        }

        public string Pattern { get; }
    }
}
