// Stand-in for Actipro's SyntaxEditor text framework: a tagger of a document.
namespace ActiproSoftware.Text.Tagging
{
    public interface ITagger<T> where T : ITag
    {
        ICodeDocument Document { get; }
    }
}
