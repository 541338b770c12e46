// Stand-in for Actipro's SyntaxEditor text framework: a text document and its current snapshot.
namespace ActiproSoftware.Text
{
    public interface ITextDocument
    {
        ITextSnapshot CurrentSnapshot { get; }
    }
}
