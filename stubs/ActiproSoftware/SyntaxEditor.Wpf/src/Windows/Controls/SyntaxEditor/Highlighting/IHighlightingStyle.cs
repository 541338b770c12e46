// Stand-in for Actipro's SyntaxEditor: how text of a classification type is drawn.
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
    public interface IHighlightingStyle
    {
        Brush Foreground { get; }

        Brush Background { get; }

        bool? Bold { get; }

        bool? Italic { get; }
    }
}
