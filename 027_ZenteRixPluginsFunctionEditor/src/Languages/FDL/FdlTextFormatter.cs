/*
 * Reformats FDL code inside a snapshot range. It walks the tokens forward, deletes whitespace
 * tokens, and inserts line breaks, indentation or single spaces before each token based on that
 * token and the last significant one (lastTokenId). An indent level goes up at each left brace and
 * down at each right brace. Comment tokens are handled separately: they are re-indented when they
 * start a line and have spaces or tabs trimmed from their edges. IsInFor looks backwards so that
 * semicolons inside a for header do not cause line breaks. All edits go into one AutoFormat
 * change, which is applied after the walk.
 */
using System;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;

namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL
{
    using ZenteRix.Plugins.FunctionEditor.Interfaces;
    using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;

    /// <summary>
    /// Provides a text string formatter implementation.
    /// </summary>
    internal sealed class FdlTextFormatter : IFdlTextFormatter, ActiproSoftware.Text.ITextFormatter
    {
        #region Properties

        // Public
        public Boolean OpeningBraceOnNewLine { get; set; }
        #endregion

        /// <summary>
        /// Formats the specified snapshot range.
        /// </summary>
        /// <param name="snapshotRange">The snapshot range.</param>
        public void Format(TextSnapshotRange snapshotRange)
        {
            // A range with no snapshot is left alone and no change is created.
            ITextSnapshot snapshot = snapshotRange.Snapshot;
            if (snapshot != null)
            {
                ITextSnapshotReader reader = snapshot.GetReader(snapshotRange.StartOffset);
                reader.Options.PrimaryScanDirection = TextScanDirection.Forward;
                // Tokens are loaded in buffers of at most 100000 characters; a shorter range loads
                // only its own length.
                reader.Options.InitialTokenLoadBufferLength = Math.Min(100000, snapshotRange.Length);
                reader.Options.DefaultTokenLoadBufferLength = reader.Options.InitialTokenLoadBufferLength;

                ICodeDocument document = snapshot.Document as ICodeDocument;

                // Creating the change and reading tab settings both need an ICodeDocument, so any
                // other document type is returned from without edits.
                if (document == null)
                {
                    return;
                }

                int tabSize = document.TabSize;

                // Setup the change
                TextChangeOptions options = new TextChangeOptions();
                // Edits are recorded in ascending offset order, using offsets from the unchanged
                // snapshot, with the sequential offset-delta option set. RetainSelection keeps the
                // user's selection.
                options.OffsetDelta = TextChangeOffsetDelta.SequentialOnly;
                options.RetainSelection = true;
                ITextChange change = document.CreateTextChange(TextChangeTypes.AutoFormat, options);

                // A value of -1 means no significant token has been seen yet, so the checks that
                // depend on the previous token treat the range start differently.
                int lastTokenId = -1;
                // This is the nesting depth. The indent width is indent * tabSize columns; for
                // example, depth 2 with a tab size of 4 gives 8 columns, written as tabs or spaces
                // depending on AutoConvertTabsToSpaces.
                int indent = 0;

                do
                {
                    // A missing token stops the walk, but the edits already collected are still
                    // applied after the loop.
                    if (reader.Token == null)
                        break;

                    string fmt = string.Empty;
                    Boolean setFormat = false;

                    switch (reader.Token.Id)
                    {
                        // Remove any white space
                        case FdlTokenId.Whitespace:
                            change.DeleteText(reader.Token.TextRange);
                            // In a do-while, continue jumps to the loop condition. That moves to
                            // the next token without updating lastTokenId, so deleted whitespace
                            // never becomes the context for the next token.
                            continue;

                        // Closing brace should decrease indentation
                        case FdlTokenId.RightBrace:
                            // The level is clamped at zero, so a stray "}" at depth 0 stays at 0
                            // instead of going negative and producing a negative indent width.
                            indent = Math.Max(0, indent - 1);
                            // The closing brace goes on its own line at the reduced depth. The
                            // line break is left out when the previous token was a single-line
                            // comment end.
                            fmt = LineBreakIfNotAlready(lastTokenId) + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                            break;

                        case FdlTokenId.SingleLineCommentStartDelimiter:
                        case FdlTokenId.SingleLineCommentText:
                        case FdlTokenId.SingleLineCommentEndDelimiter:
                        case FdlTokenId.MultiLineCommentStartDelimiter:
                        case FdlTokenId.MultiLineCommentText:
                        case FdlTokenId.MultiLineCommentEndDelimiter:
                            string text = reader.TokenText;
                            // A comment part that begins its line is deleted if it is only
                            // whitespace, and re-indented otherwise. Because && binds tighter than
                            // ||, a line break is also added if the previous token was non-comment
                            // code, or if it was a multi-line comment end.
                            if (reader.BufferReader.IsWhitespaceOnlyBeforeOnLine)
                            {
                                if (String.IsNullOrWhiteSpace(text))
                                {
                                    // This break leaves the switch, which skips the trimming step
                                    // below; lastTokenId is still set to this token.
                                    change.DeleteText(reader.Token.TextRange);
                                    break;
                                }
                                else {
                                    if (lastTokenId != -1 && !FdlTokenId.IsCommentClassificationType(lastTokenId) || 
                                        FdlTokenId.MultiLineCommentEndDelimiter == lastTokenId)
                                        change.InsertText(reader.Token.StartOffset, "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize));
                                    else
                                        change.InsertText(reader.Token.StartOffset, StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize));
                                }
                            } else if ((reader.Token.Id == FdlTokenId.SingleLineCommentText) || (reader.Token.Id == FdlTokenId.MultiLineCommentText) || (reader.Token.Id == FdlTokenId.MultiLineCommentEndDelimiter) ||
                                ((reader.Token.Id == FdlTokenId.MultiLineCommentStartDelimiter) && (lastTokenId == FdlTokenId.MultiLineCommentText)) ||
                                ((reader.Token.Id == FdlTokenId.SingleLineCommentStartDelimiter) && (lastTokenId == FdlTokenId.SingleLineCommentText))) { 
                                // A comment part in the middle of a line gets one leading space in
                                // the listed cases, such as the text after a delimiter or the
                                // closing delimiter after the text.
                                change.InsertText(reader.Token.StartOffset, " ");
                            }
                            // Edge trimming runs only when the text starts or ends with a space or
                            // tab and there is a next token. The step forward is only a peek:
                            // GoToPreviousToken brings the reader back so the outer walk does not
                            // lose its place.
                            if ((text.StartsWith("\t", StringComparison.Ordinal) || text.StartsWith(" ", StringComparison.Ordinal) ||
                                text.EndsWith("\t", StringComparison.Ordinal) || text.EndsWith(" ", StringComparison.Ordinal)) &&
                                reader.GoToNextToken())
                            {
                                IToken comment = reader.Token;
                                reader.GoToPreviousToken();

                                // If we're the last on the line, OR the comment ends next -- we want to kill
                                // any space characters on the end.
                                if (reader.BufferReader.IsWhitespaceOnlyAfterOnLine
                                    || comment.Id == FdlTokenId.MultiLineCommentEndDelimiter
                                    || comment.Id == FdlTokenId.SingleLineCommentEndDelimiter)
                                    text = text.TrimEnd(new char[] { '\t', ' ' });

                                // Keep the leading white space right after a multi-line comment start.
                                if (lastTokenId != FdlTokenId.MultiLineCommentStartDelimiter)
                                    text = text.TrimStart(new char[] { '\t', ' ' });

                                // The comment text is replaced with its trimmed version in place,
                                // so its offset stays in forward order with the other edits.
                                change.ReplaceText(reader.Token.TextRange, text);
                            }
                            break;

                        case FdlTokenId.Semicolon:
                            // A semicolon that does not follow a keyword gets no edit and becomes
                            // lastTokenId, which makes the next token start a new line.
                            if (!FdlTokenId.IsKeywordClassificationType(lastTokenId))
                                break;
                            continue;// The keyword stays the last token; no change is needed.

                        // Open braces increase the level of indentation
                        case FdlTokenId.LeftBrace:
                            // The brace is placed at the current, outer depth, either on a new
                            // line or after a single space. Only after that is the depth raised,
                            // so the lines inside are one level deeper.
                            fmt = OpeningBraceOnNewLine ?
                                "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize) :
                                " ";
                            indent++;
                            break;

                        case FdlTokenId.Plus:
                        case FdlTokenId.Minus:
                        case FdlTokenId.Multiply:
                        case FdlTokenId.Divide:
                        case FdlTokenId.Modulus:
                        case FdlTokenId.Assignment:
                        case FdlTokenId.LogicalOperator:
                            // Binary-style operators get one space before them; the space after
                            // comes from the operator branch when the next token is handled.
                            fmt = " ";
                            break;

                        default:
                            // Every other token gets its spacing from the previous token in the
                            // chain below.
                            setFormat = true;
                            break;
                    }

                    if (setFormat)
                    {
                        // Two keywords in a row are split onto separate lines at the current
                        // depth.
                        if (FdlTokenId.IsKeywordClassificationType(lastTokenId) &&
                              FdlTokenId.IsKeywordClassificationType(reader.Token.Id))
                        {
                            fmt = "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                        }
                        else if (FdlTokenId.IsKeywordClassificationType(lastTokenId) && lastTokenId != FdlTokenId.Else)
                        {
                            // After any keyword except else, the next token gets a single space,
                            // as in "if (".
                            fmt = " ";
                        }
                        else if (FdlTokenId.IsOperatorClassificationType(lastTokenId))
                        {
                            // lastTokenId is an operator.
                            if (lastTokenId != FdlTokenId.Increment && lastTokenId != FdlTokenId.Decrement && lastTokenId != FdlTokenId.BitwiseNot)
                            {
                                fmt = " ";
                            }
                        }
                        else
                        {
                            switch (lastTokenId)
                            {
                                case FdlTokenId.Semicolon:
                                    // A semicolon normally ends the line. Inside a for header the
                                    // next token stays on the same line, so "for (i = 0; i < n;
                                    // i++)" is not split.
                                    if (!IsInFor(reader))
                                    {
                                        fmt = "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                                    }
                                    break;
                                case FdlTokenId.LeftBrace:
                                    // The first token after "{" starts a new line at the depth
                                    // already raised by the brace.
                                    fmt = "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                                    break;
                                case FdlTokenId.RightBrace:
                                    // In "} else", the else either stays on the brace's line after
                                    // a space or moves to a new line, following
                                    // OpeningBraceOnNewLine.
                                    if (reader.Token.Id == FdlTokenId.Else)
                                    {
                                        fmt = OpeningBraceOnNewLine ?
                                            "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize) :
                                            " ";
                                    }
                                    else
                                    {
                                        // After a closing brace at depth 0, two line feeds with no
                                        // indentation are inserted, leaving an empty line between
                                        // top-level blocks.
                                        if (indent == 0)
                                            fmt = "\n\n";
                                        else
                                            fmt = "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                                    }
                                    break;
                                case FdlTokenId.RightParenthesis:
                                case FdlTokenId.Else:
                                    // After ")" or else, a token that can begin a statement moves
                                    // to a new line, so "if (x) y = 1;" becomes two lines. Other
                                    // tokens, such as "{", get nothing here.
                                    if (FdlTokenId.IsKeywordClassificationType(reader.Token.Id) ||
                                        FdlTokenId.IsIdentifierClassificationType(reader.Token.Id) ||
                                        FdlTokenId.IsNumberClassificationType(reader.Token.Id) ||
                                        FdlTokenId.IsAtlasConstantClassificationType(reader.Token.Id) ||
                                        FdlTokenId.IsAtlasVariableClassificationType(reader.Token.Id))
                                            fmt = "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                                    break;
                                case FdlTokenId.Identifier:
                                case FdlTokenId.Number:
                                case FdlTokenId.AtlasConstant:
                                case FdlTokenId.AtlasVariable:
                                    // Tokens that attach directly to an operand get no separator,
                                    // as in "f(a, b);" or "i++".
                                    if (reader.Token.Id == FdlTokenId.Semicolon || reader.Token.Id == FdlTokenId.RightParenthesis || 
                                        reader.Token.Id == FdlTokenId.LeftParenthesis || 
                                        reader.Token.Id == FdlTokenId.Comma || reader.Token.Id == FdlTokenId.Decrement || 
                                        reader.Token.Id == FdlTokenId.Increment)
                                        break;
                                    // An operand followed by another operand-like token is split
                                    // onto a new line; any other following token gets one space.
                                    if (FdlTokenId.IsKeywordClassificationType(reader.Token.Id) ||
                                        FdlTokenId.IsIdentifierClassificationType(reader.Token.Id) ||
                                        FdlTokenId.IsNumberClassificationType(reader.Token.Id) ||
                                        FdlTokenId.IsAtlasConstantClassificationType(reader.Token.Id) ||
                                        FdlTokenId.IsAtlasVariableClassificationType(reader.Token.Id))
                                        fmt = "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                                    else
                                        fmt = " ";
                                    break;
                                case FdlTokenId.Comma:
                                    fmt = " ";
                                    break;
                                case FdlTokenId.MultiLineCommentEndDelimiter:
                                    fmt = "\r\n" + StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                                    break;
                                case FdlTokenId.SingleLineCommentEndDelimiter:
                                    // Only indentation is added here, with no line break, which
                                    // matches how LineBreakIfNotAlready treats this token.
                                    fmt = StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, tabSize, indent * tabSize);
                                    break;
                            }
                        }
                    }

                    // The spacing is inserted at the current token's start offset, which puts it
                    // between the previous token and this one.
                    if (!String.IsNullOrEmpty(fmt))
                        change.InsertText(reader.Token.StartOffset, fmt);

                    // Only tokens that reach this point become the context; whitespace and
                    // keyword-following semicolons skip it through continue.
                    lastTokenId = reader.Token.Id;
                }
                while (reader.GoToNextToken() && reader.Token != null && reader.Offset < snapshotRange.EndOffset);

                // Apply the change
                change.Apply();
            }
        }

        /// <summary>
        /// Reports whether the reader sits inside an unclosed "(" that belongs to a for. It walks
        /// backwards, lowering the paren level at each ")" and raising it at each "(". Finding For
        /// while the level is above zero counts as a match. In "for (i = 0; i &lt; n", the walk
        /// back passes "(" (level 1) and then finds for. If the for lies beyond the look-back
        /// limit, the result is false and the semicolon gets a line break.
        /// </summary>
        private Boolean IsInFor(ActiproSoftware.Text.ITextSnapshotReader reader)
        {
            int startOffset = reader.Offset;
            int parenLevel = 0;
            Boolean isInFor = false;

            // ONLY go back up to 50 tokens, because some things can get silly long....
            for (int j = 0; j < 50; j++) 
            {
                if (!reader.GoToPreviousToken())
                    break;

                switch (reader.Token.Id)
                {
                    case FdlTokenId.RightParenthesis:
                        parenLevel--;
                        break;
                    case FdlTokenId.LeftParenthesis:
                        parenLevel++;
                        break;
                    case FdlTokenId.For: // Inside the parentheses of a "for"
                        if (parenLevel > 0)
                            isInFor = true;  
                        break;
                }                

                if (isInFor)
                    break;
            }

            // The reader's offset is restored before returning, because Format keeps walking
            // forward from this same reader.
            reader.Offset = startOffset;
            return isInFor;
        }

        /// <summary>
        /// Gives an empty string after a single-line comment end and a CRLF in every other case.
        /// </summary>
        private string LineBreakIfNotAlready(int lastTokenId)
        {
            if (FdlTokenId.SingleLineCommentEndDelimiter == lastTokenId)
            {
                return string.Empty;
            }

            return "\r\n";
        }
    }
}
