// Stand-in for Actipro's SyntaxEditor text framework: a tag laid on a range of text.
namespace ActiproSoftware.Text.Tagging
{
    public interface ITag
    {
    }
}
