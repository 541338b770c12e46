// Stand-in for Actipro's SyntaxEditor control: a WPF control holding its document, caret and view, handing text and selection changes to the language's services and formatting through the language's formatter. Its template holds its view (EditorView), a plain text box showing the document's text (no colouring); typing into it changes the document.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class SyntaxEditor : Control
    {
        public static readonly RoutedEvent DocumentIsModifiedChangedEvent = EventManager.RegisterRoutedEvent(nameof(DocumentIsModifiedChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SyntaxEditor));

        public static readonly RoutedEvent DocumentParseDataChangedEvent = EventManager.RegisterRoutedEvent(nameof(DocumentParseDataChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SyntaxEditor));

        private EditorDocument document;

        private TextBox textBox;

        private bool syncingTextBox;

        public SyntaxEditor()
        {
            ActiveView = new EditorView(this) { AcceptsReturn = true, AcceptsTab = true, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, FontFamily = new System.Windows.Media.FontFamily("Consolas") };
            Caret = new Caret(this);
            IntelliPrompt = new IntelliPromptManager();
            Document = new EditorDocument();
            Template = new ControlTemplate(typeof(SyntaxEditor)) { VisualTree = new FrameworkElementFactory(typeof(Border), "PART_View") };
            CommandBindings.Add(new CommandBinding(EditorCommands.FormatDocument, (s, e) => Format(0, Document.CurrentSnapshot.Length)));
            CommandBindings.Add(new CommandBinding(EditorCommands.FormatSelection, (s, e) => Format(System.Math.Min(ActiveView.Selection.StartOffset, ActiveView.Selection.EndOffset), System.Math.Max(ActiveView.Selection.StartOffset, ActiveView.Selection.EndOffset))));
        }

        public event System.EventHandler<EditorSnapshotChangedEventArgs> DocumentTextChanged;

        public event RoutedEventHandler DocumentIsModifiedChanged
        {
            add => AddHandler(DocumentIsModifiedChangedEvent, value);
            remove => RemoveHandler(DocumentIsModifiedChangedEvent, value);
        }

        /// <summary>Raised when a parser gives the document new parse data; no language here registers a parser, so it is not raised.</summary>
        public event RoutedEventHandler DocumentParseDataChanged
        {
            add => AddHandler(DocumentParseDataChangedEvent, value);
            remove => RemoveHandler(DocumentParseDataChangedEvent, value);
        }

        public EditorDocument Document
        {
            get => document;
            set
            {
                if (document != null)
                {
                    document.TextChanged -= HandleDocumentTextChanged;
                    document.IsModifiedChanged -= HandleDocumentIsModifiedChanged;
                }
                document = value;
                if (document != null)
                {
                    document.TextChanged += HandleDocumentTextChanged;
                    document.IsModifiedChanged += HandleDocumentIsModifiedChanged;
                }
            }
        }

        public IEditorView ActiveView { get; }

        public Caret Caret { get; }

        public IntelliPromptManager IntelliPrompt { get; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (textBox != null)
            {
                textBox.TextChanged -= HandleTextBoxTextChanged;
                textBox.SelectionChanged -= HandleTextBoxSelectionChanged;
                ((Border)textBox.Parent).Child = null;
            }
            // The view, the box that shows and takes the text, is put in the template: keys typed come from it.
            var view = GetTemplateChild("PART_View") as Border;
            textBox = view != null ? (EditorView)ActiveView : null;
            if (textBox == null)
                return;
            view.Child = textBox;
            textBox.Text = Document.CurrentSnapshot.Text;
            // The box, which takes the right click, shows the editor's menu, its clipboard items acting on the box.
            textBox.ContextMenu = ContextMenu ?? CreateDefaultContextMenu();
            textBox.TextChanged += HandleTextBoxTextChanged;
            textBox.SelectionChanged += HandleTextBoxSelectionChanged;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (ContextMenu == null)
                ContextMenu = CreateDefaultContextMenu();
            base.OnContextMenuOpening(e);
        }

        protected virtual ContextMenu CreateDefaultContextMenu()
        {
            var menu = new ContextMenu();
            menu.Items.Add(new MenuItem { Command = ApplicationCommands.Cut, CommandTarget = (IInputElement)textBox ?? this });
            menu.Items.Add(new MenuItem { Command = ApplicationCommands.Copy, CommandTarget = (IInputElement)textBox ?? this });
            menu.Items.Add(new MenuItem { Command = ApplicationCommands.Paste, CommandTarget = (IInputElement)textBox ?? this });
            return menu;
        }

        internal void MoveCaret(int offset)
        {
            var selection = ActiveView.Selection;
            int old = selection.EndOffset;
            offset = System.Math.Max(0, System.Math.Min(offset, Document.CurrentSnapshot.Length));
            selection.StartOffset = offset;
            selection.EndOffset = offset;
            if (textBox != null && !syncingTextBox)
                textBox.CaretIndex = offset;
            if (old == offset)
                return;
            var args = new EditorViewSelectionEventArgs(old, offset);
            foreach (var sink in Services<IEditorViewSelectionEventSink>())
                sink.NotifySelectionChanged(ActiveView, args);
        }

        private void Format(int start, int end)
        {
            var formatter = Document.Language?.GetService<ITextFormatter>();
            formatter?.Format(new TextSnapshotRange(Document.CurrentSnapshot, start, end));
        }

        private System.Collections.Generic.IEnumerable<T> Services<T>() where T : class
        {
            return Document.Language?.GetServices<T>() ?? Enumerable.Empty<T>();
        }

        private void HandleDocumentTextChanged(object sender, TextSnapshotChangedEventArgs e)
        {
            var args = new EditorSnapshotChangedEventArgs(e);
            // Text typed into the text box leaves the caret where the box has it; text typed at the caret leaves the caret after it; any other change keeps the caret within the text.
            var range = e.ChangedSnapshotRange;
            int caret = textBox != null && textBox.Text == e.NewSnapshot.Text ? textBox.CaretIndex : e.TypedText != null ? range.EndOffset : System.Math.Min(Caret.Offset, e.NewSnapshot.Length);
            ActiveView.Selection.StartOffset = caret;
            ActiveView.Selection.EndOffset = caret;
            if (textBox != null && textBox.Text != e.NewSnapshot.Text)
            {
                syncingTextBox = true;
                textBox.Text = e.NewSnapshot.Text;
                textBox.CaretIndex = caret;
                syncingTextBox = false;
            }
            DocumentTextChanged?.Invoke(this, args);
            // The services run last: a change they make in turn (a re-indent) is announced after this one.
            foreach (var sink in Services<IEditorDocumentTextChangeEventSink>())
                sink.NotifyDocumentTextChanged(this, args);
        }

        /// <summary>One insertion into the box is typing (the language's services see the typed text); any other edit (a deletion, a replaced selection) is a plain edit.</summary>
        private void HandleTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox.Text == Document.CurrentSnapshot.Text)
                return;
            var change = e.Changes.Count == 1 ? e.Changes.First() : null;
            string typed = change != null && change.RemovedLength == 0 && change.AddedLength > 0 ? textBox.Text.Substring(change.Offset, change.AddedLength) : null;
            Document.ApplyText(textBox.Text, typed != null ? TextChangeTypes.Typing : null, typed);
        }

        /// <summary>The box's selection is the view's selection; its end is the caret.</summary>
        private void HandleTextBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (syncingTextBox || textBox.Text != Document.CurrentSnapshot.Text)
                return;
            syncingTextBox = true;
            MoveCaret(textBox.SelectionStart + textBox.SelectionLength);
            ActiveView.Selection.StartOffset = textBox.SelectionStart;
            syncingTextBox = false;
        }

        private void HandleDocumentIsModifiedChanged(object sender, System.EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(DocumentIsModifiedChangedEvent, this));
        }
    }
}
