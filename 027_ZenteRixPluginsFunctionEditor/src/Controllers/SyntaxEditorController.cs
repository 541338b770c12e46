/*
 * Tracks open syntax editors by instance Guid and raises their parse-data changes and removals
 * again as document events. RegisterEditor returns a token, and disposing the token unregisters
 * that editor; Dispose unregisters all of them. The name-based methods act on the first registered
 * editor whose document FileName matches. Navigation also asks the dock-site manager, through the
 * dispatcher, to bring that document forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Controllers
{
    using SyntaxEditor = ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor;

    internal sealed class SyntaxEditorController : ISyntaxEditorController, IDisposable
    {
        public event EventHandler<IEditorDocument> DocumentParseDataChanged;
        public event EventHandler<IEditorDocument> DocumentRemoved;

        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        /// <summary>
        /// Every lookup, event hook and unregister goes through this map, which holds one editor
        /// per Guid.
        /// </summary>
        private readonly Dictionary<Guid, SyntaxEditor> editors;
        private readonly IFunctionDockSiteManager functionDockSiteManager;
        private bool disposed;

        public SyntaxEditorController(IFunctionDockSiteManager functionDockSiteManager,
                                      IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            this.functionDockSiteManager = functionDockSiteManager;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;

            editors = new Dictionary<Guid, SyntaxEditor>();
        }

        public void Dispose()
        {
            if (disposed)
                return;

            // ToList copies the entries first, because UnregisterEditor removes from the
            // dictionary and would otherwise break the enumeration.
            foreach (var item in editors.ToList())
                UnregisterEditor(item.Key);

            disposed = true;
        }

        public IReadOnlyList<IEditorDocument> GetDocuments()
        {
            return editors.Values.Select(x => x.Document).ToList().AsReadOnly();
        }

        public void MarkDocumentSaved(string documentName)
        {
            var editor = editors.Values.FirstOrDefault(x => x.Document.FileName == documentName);
            if (editor == null)
                return;

            editor.Document.IsModified = false;
        }

        public void NavigateToDocumentPosition(string documentName, int line, int character)
        {
            var pair = editors.FirstOrDefault(x => x.Value.Document.FileName == documentName);
            // When no FileName matches, FirstOrDefault returns a default pair with a null editor,
            // so comparing against that default detects the miss.
            if (pair.Equals(default(KeyValuePair<Guid, SyntaxEditor>)))
                return;

            // ensure the document's window is visible.
            dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
                                                            functionDockSiteManager.ActivateDocument(pair.Key));

            // then navigate to the position.
            pair.Value.Caret.Position = new TextPosition(line, character, false);
        }

        public IDisposable RegisterEditor(Guid instanceIdentifier, SyntaxEditor editor)
        {
            // A Guid that is already registered gets an empty token, so disposing that token
            // leaves the existing registration in place.
            if (editors.ContainsKey(instanceIdentifier))
                return System.Reactive.Disposables.Disposable.Empty;

            var token = System.Reactive.Disposables.Disposable.Create(() =>
                                                                          UnregisterEditor(instanceIdentifier));

            editor.DocumentParseDataChanged += HandleDocumentParseDataChanged;

            editors.Add(instanceIdentifier, editor);

            return token;
        }

        private void HandleDocumentParseDataChanged(object sender, RoutedEventArgs e)
        {
            var editor = sender as SyntaxEditor;
            if (editor == null)
                return;

            // Only the document is passed on, with this controller as the sender; events whose
            // sender is not a SyntaxEditor are dropped.
            DocumentParseDataChanged?.Invoke(this, editor.Document);
        }

        private void UnregisterEditor(Guid instanceIdentifier)
        {
            SyntaxEditor editor;
            if (!editors.TryGetValue(instanceIdentifier, out editor))
                return;

            // The entry is removed before DocumentRemoved is raised, so handlers that call
            // GetDocuments no longer see this document.
            editors.Remove(instanceIdentifier);

            DocumentRemoved?.Invoke(this, editor.Document);
            editor.DocumentParseDataChanged -= HandleDocumentParseDataChanged;
        }
    }
}
