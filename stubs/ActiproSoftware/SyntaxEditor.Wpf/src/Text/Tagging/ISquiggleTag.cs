// Stand-in for Actipro's SyntaxEditor text framework: a tag drawn as a squiggle (parse errors).
namespace ActiproSoftware.Text.Tagging
{
    public interface ISquiggleTag : ITag
    {
    }
}
