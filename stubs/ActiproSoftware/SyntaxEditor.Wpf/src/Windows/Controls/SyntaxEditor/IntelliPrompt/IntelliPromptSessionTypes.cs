// Stand-in for Actipro's SyntaxEditor IntelliPrompt: the kinds of IntelliPrompt session.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public static class IntelliPromptSessionTypes
    {
        public const string Completion = "Completion";

        public const string ParameterInfo = "ParameterInfo";
    }
}
