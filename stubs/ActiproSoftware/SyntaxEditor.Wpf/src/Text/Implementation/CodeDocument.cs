// Stand-in for Actipro's SyntaxEditor text framework: a code document holding its text as snapshots and raising its change events.
using System;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text.Implementation
{
    public class CodeDocument : ICodeDocument
    {
        private bool isModified;

        public CodeDocument()
        {
            CurrentSnapshot = new TextSnapshot(this, string.Empty);
        }

        public event EventHandler<TextSnapshotChangedEventArgs> TextChanged;

        public event EventHandler IsModifiedChanged;

        public ITextSnapshot CurrentSnapshot { get; private set; }

        public ISyntaxLanguage Language { get; set; }

        public PropertyDictionary Properties { get; } = new PropertyDictionary();

        public int TabSize { get; set; } = 4;

        public bool AutoConvertTabsToSpaces { get; set; }

        public string FileName { get; set; }

        public bool IsModified
        {
            get => isModified;
            set
            {
                if (isModified == value)
                    return;
                isModified = value;
                IsModifiedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ITextChange CreateTextChange(string type, TextChangeOptions options)
        {
            return new TextChange(this, type, options);
        }

        /// <summary>Replaces the whole text; the document counts as unmodified afterwards.</summary>
        public void SetText(string text)
        {
            ApplyText(text, TextChangeTypes.SetText);
            IsModified = false;
        }

        internal void ApplyText(string text, string changeType, string typedText = null)
        {
            var oldSnapshot = CurrentSnapshot;
            CurrentSnapshot = new TextSnapshot(this, text);
            if (changeType != TextChangeTypes.SetText)
                IsModified = true;
            TextChanged?.Invoke(this, new TextSnapshotChangedEventArgs(oldSnapshot, CurrentSnapshot, changeType, typedText));
        }
    }
}
