// Stand-in for Actipro's SyntaxEditor: the selection of an editor view changed.
using System;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class EditorViewSelectionEventArgs : EventArgs
    {
        public EditorViewSelectionEventArgs(int oldOffset, int newOffset)
        {
            OldOffset = oldOffset;
            NewOffset = newOffset;
        }

        public int OldOffset { get; }

        public int NewOffset { get; }
    }
}
