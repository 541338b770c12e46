// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a parameter-info session; Refresh reads the selected signature's content again.
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class ParameterInfoSession : IntelliPromptSessionBase, IParameterInfoSession
    {
        public override string SessionType => IntelliPromptSessionTypes.ParameterInfo;

        public IList<ISignatureItem> Items { get; } = new List<ISignatureItem>();

        public TextSnapshotRange SnapshotRange { get; private set; }

        public object Content { get; private set; }

        public void Open(IEditorView view, TextRange range)
        {
            SnapshotRange = new TextSnapshotRange(view.SyntaxEditor.Document.CurrentSnapshot, range.StartOffset, range.EndOffset);
            OpenOn(view);
            Refresh();
        }

        public void Refresh()
        {
            Content = Items.FirstOrDefault()?.ContentProvider?.GetContent();
        }
    }
}
