// Stand-in for Actipro's SyntaxEditor: a language service giving the indent of a line.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IIndentProvider
    {
        IndentMode Mode { get; }

        int GetIndentAmount(TextSnapshotOffset snapshotOffset, int defaultAmount);
    }
}
