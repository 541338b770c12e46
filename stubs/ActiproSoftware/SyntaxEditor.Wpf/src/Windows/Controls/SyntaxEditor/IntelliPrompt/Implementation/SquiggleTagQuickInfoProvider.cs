// Stand-in for Actipro's SyntaxEditor IntelliPrompt: the quick-info service that shows the text of squiggle tags (parse errors) under the mouse; the stand-in shows no tips.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class SquiggleTagQuickInfoProvider
    {
    }
}
