// Stand-in for Actipro's SyntaxEditor: the caret, at the end of the active view's selection; moving it tells the language's selection sinks.
using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class Caret
    {
        private readonly SyntaxEditor editor;

        public Caret(SyntaxEditor editor)
        {
            this.editor = editor;
        }

        public int Offset
        {
            get => editor.ActiveView.Selection.EndOffset;
            set => editor.MoveCaret(value);
        }

        public TextPosition Position
        {
            get
            {
                var snapshotOffset = editor.ActiveView.Selection.EndSnapshotOffset;
                var line = snapshotOffset.Line;
                return new TextPosition(line.Index, Offset - line.StartOffset, false);
            }
            set
            {
                var lines = editor.Document.CurrentSnapshot.Lines;
                var line = lines[Math.Max(0, Math.Min(value.Line, lines.Count - 1))];
                Offset = Math.Min(line.StartOffset + Math.Max(0, value.Character), line.EndOffset);
            }
        }
    }
}
