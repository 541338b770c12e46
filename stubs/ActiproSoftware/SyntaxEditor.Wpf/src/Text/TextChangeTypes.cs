// Stand-in for Actipro's SyntaxEditor text framework: the kinds of text change.
namespace ActiproSoftware.Text
{
    public static class TextChangeTypes
    {
        public const string AutoFormat = "AutoFormat";

        public const string Indent = "Indent";

        public const string Typing = "Typing";

        public const string SetText = "SetText";
    }
}
