// Stand-in for Actipro's SyntaxEditor: a line and character position.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public struct TextPosition
    {
        public TextPosition(int line, int character, bool isVirtual)
        {
            Line = line;
            Character = character;
            IsVirtual = isVirtual;
        }

        public int Line { get; }

        public int Character { get; }

        public bool IsVirtual { get; }
    }
}
