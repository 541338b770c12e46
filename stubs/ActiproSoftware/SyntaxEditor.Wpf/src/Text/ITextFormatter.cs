// Stand-in for Actipro's SyntaxEditor text framework: a language service that formats a range of text.
namespace ActiproSoftware.Text
{
    public interface ITextFormatter
    {
        void Format(TextSnapshotRange snapshotRange);
    }
}
