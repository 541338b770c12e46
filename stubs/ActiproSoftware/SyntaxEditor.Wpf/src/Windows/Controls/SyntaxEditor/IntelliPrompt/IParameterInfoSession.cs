// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a parameter-info session, anchored at a range of the text.
using System.Collections.Generic;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IParameterInfoSession : IIntelliPromptSession
    {
        IList<ISignatureItem> Items { get; }

        TextSnapshotRange SnapshotRange { get; }

        void Refresh();
    }
}
