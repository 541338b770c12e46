// Stand-in for Actipro's SyntaxEditor text framework: whether a lexical pattern group matches case-sensitively.
namespace ActiproSoftware.Text
{
    public enum CaseSensitivity
    {
        Sensitive,
        Insensitive
    }
}
