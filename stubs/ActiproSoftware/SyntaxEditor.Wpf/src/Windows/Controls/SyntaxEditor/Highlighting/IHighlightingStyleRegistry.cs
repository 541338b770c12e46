// Stand-in for Actipro's SyntaxEditor: the registry of classification types and their highlighting styles.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
    public interface IHighlightingStyleRegistry
    {
        IClassificationType GetClassificationType(string key);

        void Register(IClassificationType classificationType, IHighlightingStyle style);
    }
}
