// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a completion list opened on a view (items sorted by text).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CompletionSession : IntelliPromptSessionBase
    {
        public override string SessionType => IntelliPromptSessionTypes.Completion;

        public bool CanCommitWithoutPopup { get; set; }

        public CompletionMatchOptions MatchOptions { get; set; }

        public IList<ICompletionItem> Items { get; } = new List<ICompletionItem>();

        public void SortItems()
        {
            var sorted = Items.OrderBy(i => i.Text, StringComparer.CurrentCultureIgnoreCase).ToList();
            Items.Clear();
            foreach (var item in sorted)
                Items.Add(item);
        }

        public void Open(IEditorView view) => OpenOn(view);
    }
}
