/*
 * Contract for the registry of open syntax editors: register an editor under a Guid and get a
 * disposable back, list documents, navigate and mark saved by document name, and receive
 * parse-data change and removal events.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface ISyntaxEditorController
    {
        event EventHandler<IEditorDocument> DocumentParseDataChanged;
        event EventHandler<IEditorDocument> DocumentRemoved;

        IReadOnlyList<IEditorDocument> GetDocuments();
        IDisposable RegisterEditor(Guid instanceIdentifier, ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor);
        void NavigateToDocumentPosition(string documentName, int line, int character);

        void MarkDocumentSaved(string documentName);
    }
}
