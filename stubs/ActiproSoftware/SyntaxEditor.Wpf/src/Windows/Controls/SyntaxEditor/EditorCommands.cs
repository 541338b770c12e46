// Stand-in for Actipro's SyntaxEditor: the editor's commands that the callers name.
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public static class EditorCommands
    {
        public static RoutedUICommand FormatDocument { get; } = new RoutedUICommand("Format Document", nameof(FormatDocument), typeof(EditorCommands));

        public static RoutedUICommand FormatSelection { get; } = new RoutedUICommand("Format Selection", nameof(FormatSelection), typeof(EditorCommands));
    }
}
