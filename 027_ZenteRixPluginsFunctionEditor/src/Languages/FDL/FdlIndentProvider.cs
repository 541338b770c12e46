using System;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;

namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL
{
    /// <summary>
    /// Indents by curly-brace nesting, with extra handling for keywords and ')' on earlier
    /// lines.
    /// </summary>
    internal sealed class FdlIndentProvider : DelimiterIndentProvider, IFdlIndentProvider
    {
        public FdlIndentProvider()
        {
            CloseCurlyBraceTokenId = FdlTokenId.RightCurlyBrace;
            OpenCurlyBraceTokenId = FdlTokenId.LeftCurlyBrace;
        }

        public override IndentMode Mode => IndentMode.Smart;

        public override int GetIndentAmount(TextSnapshotOffset snapshotOffset, int defaultAmount)
        {
            // If the offset was deleted, there is nothing we can do
            if (snapshotOffset.IsDeleted) return defaultAmount;

            // Get the code document since it has additional code-specific data
            ICodeDocument document = snapshotOffset.Snapshot.Document as ICodeDocument;
            if (document == null) return defaultAmount;

            // Get the tab size
            int tabSize = document.TabSize;

            // Get a reader that starts at the offset
            ITextSnapshotReader reader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
            if (reader == null) return defaultAmount;

            // Get the most recently indented line above the given line (or line 0 if no other lines are indented)
            int indentedLineIndex = Math.Max(0, (snapshotOffset.Line.Index - 1));

            // Go to the first token on the line to start scanning
            if (!reader.IsAtTokenStart)
                reader.GoToCurrentTokenStart();

            // If the first token on the line is an unbalanced closing curly brace, we need to match against it properly
            bool firstTokenOnLineIsClosingCurlyBrace = reader.Token.Id == CloseCurlyBraceTokenId;
            // A line that starts with '}' is measured from the token before it, so the brace does
            // not close its own block during the scan.
            if (firstTokenOnLineIsClosingCurlyBrace)
                reader.GoToPreviousToken();

            // Track variables to determine some custom logic for this language
            bool openingKeywordWasFound = false;
            bool invertibleOperationWasFound = false;

            // Scan backwards to find the most recent description with a relevant keyword or curly brace we can use to infer indentation
            do
            {
                switch (reader.Token.Id)
                {
                    // Found an opening curly brace
                    case FdlTokenId.LeftCurlyBrace:
                        // A '}' line aligns with its opening '{' line. Any other line inside the
                        // block goes one tab deeper.
                        if (firstTokenOnLineIsClosingCurlyBrace)
                            return reader.SnapshotLine.IndentAmount;
                        else
                            return (reader.SnapshotLine.IndentAmount + tabSize);

                    // Found a closing curly brace: we have to jump over a block
                    case FdlTokenId.RightCurlyBrace:
                        // The scan jumps over the whole earlier block and aligns with the line
                        // that opened it.
                        reader.GoToPreviousMatchingTokenById(FdlTokenId.RightCurlyBrace, FdlTokenId.LeftCurlyBrace);
                        return reader.SnapshotLine.IndentAmount;

                    // Found a parentheses: set the found flags and update the line index if necessary
                    case FdlTokenId.RightParentheses:
                        // Only the nearest ')' counts. It sets the reference line only when
                        // no keyword was found closer to the caret.
                        if (!invertibleOperationWasFound)
                        {
                            invertibleOperationWasFound = true;

                            if (!openingKeywordWasFound)
                                indentedLineIndex = reader.SnapshotLine.Index;
                        }
                        break;

                        // Found a keyword: set the openingKeywordWasFound flag and update the line index if necessary
                    default:
                        // Only the first keyword before the offset counts, and only when no
                        // ')' came earlier in the scan.
                        if (!openingKeywordWasFound && !invertibleOperationWasFound && reader.Offset < snapshotOffset.Offset && FdlTokenId.IsKeywordClassificationType(reader.Token.Id))
                        {
                            openingKeywordWasFound = true;
                            indentedLineIndex = reader.SnapshotLine.Index;
                        }
                        break;
                }
            } while (reader.GoToPreviousToken());

            // If reached the top of the snapshot, use the most-recently remembered indentation amount
            return reader.Snapshot.Lines[indentedLineIndex].IndentAmount + ((openingKeywordWasFound && firstTokenOnLineIsClosingCurlyBrace) ? tabSize : 0);
        }

        protected override void OnDocumentTextChanged(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
        {
            // Ensure the right curly brace is always the first character (handles after delete commands and aren't replicated in GetIndentAmount)
            if (e.TypedText == "}")
            {
                ITextSnapshotLine line = e.ChangedSnapshotRange.StartLine;
                // The brace is re-indented only when it is the first non-whitespace character on
                // its line.
                if (line.FirstNonWhitespaceCharacterOffset != e.ChangedSnapshotRange.StartOffset) return;

                int indentedLineIndex = Math.Max(0, (line.Index - 1));
                int defaultIndentAmount = line.Snapshot.Lines[indentedLineIndex].IndentAmount;

                // Negative amounts are clamped to 0 before being applied to the line.
                int indentAmount = Math.Max(0, GetIndentAmount(new TextSnapshotOffset(e.ChangedSnapshotRange.Snapshot, e.ChangedSnapshotRange.StartOffset), defaultIndentAmount));
                line.IndentAmount = indentAmount;
            }

            // The base class still runs for every change, including after this re-indent.
            base.OnDocumentTextChanged(editor, e);
        }

    }
}
