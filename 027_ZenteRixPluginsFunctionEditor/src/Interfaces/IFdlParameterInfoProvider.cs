using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The FDL parameter-info provider: opens the processor signature and follows the editor's text and selection
    /// changes.
    /// </summary>
    internal interface IFdlParameterInfoProvider : IParameterInfoProvider, IEditorDocumentTextChangeEventSink, IEditorViewSelectionEventSink
    {
    }
}
