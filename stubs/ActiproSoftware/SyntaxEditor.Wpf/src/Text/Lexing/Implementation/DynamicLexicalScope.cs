// Stand-in for Actipro's SyntaxEditor text framework: the delimiters that enter and leave a child lexical state.
namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class DynamicLexicalScope
    {
        public DynamicLexicalPatternGroup StartLexicalPatternGroup { get; set; }

        public DynamicLexicalPatternGroup EndLexicalPatternGroup { get; set; }
    }
}
