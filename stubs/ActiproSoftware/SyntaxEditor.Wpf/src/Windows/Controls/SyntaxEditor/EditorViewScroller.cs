// Stand-in for Actipro's SyntaxEditor: scrolls an editor view (it brings the editor into view).
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class EditorViewScroller
    {
        private readonly EditorView view;

        public EditorViewScroller(EditorView view)
        {
            this.view = view;
        }

        public void ScrollToCaret()
        {
            view.SyntaxEditor.BringIntoView();
        }
    }
}
