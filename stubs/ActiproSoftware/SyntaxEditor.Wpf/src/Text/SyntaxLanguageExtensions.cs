// Stand-in for Actipro's SyntaxEditor text framework: shortcuts to a language's services.
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text
{
    public static class SyntaxLanguageExtensions
    {
        public static ILexer GetLexer(this ISyntaxLanguage language)
        {
            return language.GetService<ILexer>();
        }
    }
}
