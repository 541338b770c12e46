// Stand-in for Actipro's SyntaxEditor text framework: the tag that carries a token's classification.
namespace ActiproSoftware.Text.Tagging
{
    public interface ITokenTag : ITag
    {
    }
}
