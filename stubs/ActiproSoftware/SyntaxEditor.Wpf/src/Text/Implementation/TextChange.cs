// Stand-in for Actipro's SyntaxEditor text framework: a text change; its operations name offsets of the snapshot it was made on and are applied together.
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.Text.Implementation
{
    public class TextChange : ITextChange
    {
        private readonly CodeDocument document;
        private readonly ITextSnapshot snapshot;
        private readonly List<(int Start, int End, string Text, int Order)> operations = new List<(int, int, string, int)>();

        public TextChange(CodeDocument document, string type, TextChangeOptions options)
        {
            this.document = document;
            snapshot = document.CurrentSnapshot;
            Type = type;
            Options = options;
        }

        public string Type { get; }

        public TextChangeOptions Options { get; }

        public void DeleteText(TextRange range) => ReplaceText(range, string.Empty);

        public void InsertText(int offset, string text) => ReplaceText(new TextRange(offset), text);

        public void ReplaceText(TextRange range, string text)
        {
            operations.Add((range.StartOffset, range.EndOffset, text ?? string.Empty, operations.Count));
        }

        public bool Apply()
        {
            if (operations.Count == 0 || document.CurrentSnapshot != snapshot)
                return false;
            string text = snapshot.Text;
            foreach (var operation in operations.OrderByDescending(o => o.Start).ThenByDescending(o => o.Order))
                text = text.Substring(0, operation.Start) + operation.Text + text.Substring(operation.End);
            document.ApplyText(text, Type);
            return true;
        }
    }
}
