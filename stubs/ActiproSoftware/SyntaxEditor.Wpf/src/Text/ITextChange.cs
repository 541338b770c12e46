// Stand-in for Actipro's SyntaxEditor text framework: a set of edits applied to a document at once.
namespace ActiproSoftware.Text
{
    public interface ITextChange
    {
        void DeleteText(TextRange range);

        void InsertText(int offset, string text);

        void ReplaceText(TextRange range, string text);

        bool Apply();
    }
}
