// Stand-in for Actipro's SyntaxEditor: how new lines are indented.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public enum IndentMode
    {
        None,
        Block,
        Smart
    }
}
