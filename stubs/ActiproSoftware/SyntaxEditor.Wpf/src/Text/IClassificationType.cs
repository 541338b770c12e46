// Stand-in for Actipro's SyntaxEditor text framework: a named classification (keyword, comment, ...) given to tokens.
namespace ActiproSoftware.Text
{
    public interface IClassificationType
    {
        string Key { get; }

        string Description { get; }
    }
}
