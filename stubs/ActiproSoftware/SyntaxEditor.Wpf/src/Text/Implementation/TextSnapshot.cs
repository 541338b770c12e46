// Stand-in for Actipro's SyntaxEditor text framework: a snapshot of a document's text; its tokens come from the document language's lexer.
using System.Collections.Generic;
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text.Implementation
{
    public class TextSnapshot : ITextSnapshot
    {
        private IList<ITextSnapshotLine> lines;
        private IList<IToken> tokens;

        public TextSnapshot(ITextDocument document, string text)
        {
            Document = document;
            Text = text ?? string.Empty;
        }

        public ITextDocument Document { get; }

        public string Text { get; }

        public int Length => Text.Length;

        public IList<ITextSnapshotLine> Lines
        {
            get
            {
                if (lines == null)
                {
                    var list = new List<ITextSnapshotLine>();
                    int start = 0;
                    for (int i = 0; i <= Text.Length; i++)
                    {
                        if (i == Text.Length || Text[i] == '\n')
                        {
                            list.Add(new TextSnapshotLine(this, list.Count, start, i));
                            start = i + 1;
                        }
                    }
                    lines = list;
                }
                return lines;
            }
        }

        public IList<IToken> Tokens
        {
            get
            {
                if (tokens == null)
                {
                    var lexer = (Document as ICodeDocument)?.Language?.GetService<ILexer>();
                    tokens = lexer?.Tokenize(Text) ?? new List<IToken>();
                }
                return tokens;
            }
        }

        public ITextSnapshotReader GetReader(int offset)
        {
            return new TextSnapshotReader(this, offset);
        }
    }
}
