/*
 * Shows and updates parameter info tips for FDL processor calls. It uses FdlContextFactory to find
 * the processor name and argument index at the caret, then looks the name up in the processor
 * controller's Filtered list. The session it opens is anchored at the end of the name. The host
 * drives it through the Notify methods: typing '(' or ',' opens a session, and each selection
 * change moves the highlighted parameter, closes the session, or reopens it for another call when
 * the anchor offset differs.
 */
using System;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL
{
    internal sealed class FdlParameterInfoProvider : ParameterInfoProviderBase, IFdlParameterInfoProvider
    {
        private readonly IFdlContextFactory factory;
        private readonly IProcessorBrowserController processorBrowserController;

        public FdlParameterInfoProvider(
            IFdlContextFactory factory,
            IProcessorBrowserController processorBrowserController)
            : base("Fdl")
        {
            this.factory = factory;
            this.processorBrowserController = processorBrowserController;
            // Selects the controller's first group, or null when it has none; lookups read its
            // Filtered list.
            this.processorBrowserController.SelectedGroup = processorBrowserController.Groups.FirstOrDefault();
        }

        /// <summary>
        /// Entry points the host calls on editor events; text-changing events are ignored.
        /// </summary>
        public void NotifyDocumentTextChanged(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
        {
            this.OnDocumentTextChanged(editor, e);
        }
        public void NotifyDocumentTextChanging(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor, EditorSnapshotChangingEventArgs e)
        {
        }
        public void NotifySelectionChanged(IEditorView view, EditorViewSelectionEventArgs e)
        {
            this.OnViewSelectionChanged(view, e);
        }
        public override bool RequestSession(IEditorView view)
        {
            if (view == null) return false;

            FdlContext context = factory.CreateContext(view.Selection.EndSnapshotOffset, true);
            if (context == null || context.ProcessorName == null) return false;
            
            ParameterInfoSession session = new ParameterInfoSession();
            // Lookup is an exact, case-sensitive string.Equals on Name; the first match wins, and
            // a match that is not a processor counts as none.
            var processor = processorBrowserController.Filtered.FirstOrDefault(x => x.Name.Equals(context.ProcessorName)) as IProcessorBrowserGroupItem;
            if (processor == null) return false;

            session.Items.Add(new SignatureItem(new FdlProcessorContentProvider(processor, true), processor));
            // The highlight is set before opening. The session opens at OffSet, the end of the
            // processor name, and OnViewSelectionChanged compares later contexts against that
            // start offset.
            this.UpdateCurrentParameter(session, context);

            // Scroll the view to display the on-screen caret
            view.Scroller.ScrollToCaret();

            // Open the session relative to the specified range in the view
            session.Open(view, new TextRange(context.OffSet ?? 0));

            return true;
        }

        private void OnDocumentTextChanged(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
        {
            if (editor == null || e == null || e.Handled) return;

            string typedText = e.TypedText;

            // A ',' always re-requests a session, even with one open, while '(' opens one only
            // when no parameter info session exists.
            if (typedText == "," || editor.IntelliPrompt.Sessions[IntelliPromptSessionTypes.ParameterInfo] == null)
            {
                if (typedText == "(" || typedText == ",")
                {
                    var token = editor.ActiveView.GetReader().Token;
                    // Only a token in the FdlHighlighting lexical state at the caret triggers a
                    // request.
                    if (token != null && token.LexicalStateId == Language.FdlTokenId.LexicalState.FdlHighlighting)
                        this.RequestSession(editor.ActiveView);
                }
            }
        }
        private void OnViewSelectionChanged(IEditorView view, EditorViewSelectionEventArgs e)
        {
            if (view == null) throw new ArgumentNullException("view");

            IParameterInfoSession activeSession = view.SyntaxEditor.IntelliPrompt.Sessions[IntelliPromptSessionTypes.ParameterInfo] as IParameterInfoSession;
            if (activeSession != null && activeSession.IsOpen)
            {
                // Selection changes in another view leave the session alone.
                if (view != activeSession.View) return;

                // Set only when the new context has an OffSet that differs from the session start;
                // a context without OffSet closes the session without reopening it.
                bool startOffsetChanged = false;

                FdlContext context = factory.CreateContext(view.Selection.EndSnapshotOffset, true);
                if (context != null && context.OffSet != null)
                {
                    // The same start offset means the caret is still in the same call, so only the
                    // highlighted parameter changes, and the session refreshes only if it did.
                    if (context.OffSet.Value.Offset == activeSession.SnapshotRange.StartOffset)
                    {
                        if (this.UpdateCurrentParameter(activeSession, context))
                        {
                            activeSession.Refresh();
                        }
                        return;
                    }
                    // The trigger character offset changed, that means we went to another parameter list (e.g. to another function)
                    startOffsetChanged = true;
                }
                // The session is visible, but the caret is no longer in the argument list
                activeSession.Close(true);

                // Start a new parameter info session if we went to another function, so the starting point changed
                if (startOffsetChanged)
                {
                    this.RequestSession(view);
                }
            }
        }

        /// <summary>
        /// Returns whether any item's highlighted parameter changed. Items with no parameterized
        /// content provider, no processor tag, or an ArgumentCount of 0 or less are left alone.
        /// </summary>
        private bool UpdateCurrentParameter(IParameterInfoSession session, FdlContext context)
        {
            if (session == null) throw new ArgumentNullException("session");
            if (context == null) throw new ArgumentNullException("context");

            bool result = false;

            foreach (ISignatureItem currentItem in session.Items)
            {
                if (currentItem == null) continue;
                IParameterizedContentProvider contentProvider = currentItem.ContentProvider as IParameterizedContentProvider;
                if (contentProvider == null) continue;

                IProcessorBrowserGroupItem processor = currentItem.Tag as IProcessorBrowserGroupItem;
                if (processor == null || processor.ArgumentCount <= 0) continue;

                // An index inside [0, ArgumentCount) is highlighted. Any other, e.g. index 2 for a
                // processor with ArgumentCount 2, clears the highlight to null.
                if (context.ArgumentIndex != null && context.ArgumentIndex >= 0 && context.ArgumentIndex < processor.ArgumentCount)
                {
                    if (contentProvider.ParameterIndex == context.ArgumentIndex) continue;
                    result = true;
                    contentProvider.ParameterIndex = context.ArgumentIndex.Value;
                }
                else if (contentProvider.ParameterIndex != null)
                {
                    result = true;
                    contentProvider.ParameterIndex = null;
                }
            }

            return result;
        }
    }
}
