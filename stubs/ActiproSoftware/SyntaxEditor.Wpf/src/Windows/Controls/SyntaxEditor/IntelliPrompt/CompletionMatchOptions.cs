// Stand-in for Actipro's SyntaxEditor IntelliPrompt: what typed text is matched against in a completion list.
using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    [Flags]
    public enum CompletionMatchOptions
    {
        None = 0,
        TargetsDisplayText = 1
    }
}
