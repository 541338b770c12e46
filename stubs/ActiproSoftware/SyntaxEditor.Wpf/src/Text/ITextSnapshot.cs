// Stand-in for Actipro's SyntaxEditor text framework: an unchanging copy of a document's text, with its lines and tokens.
using System.Collections.Generic;
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text
{
    public interface ITextSnapshot
    {
        ITextDocument Document { get; }

        string Text { get; }

        int Length { get; }

        IList<ITextSnapshotLine> Lines { get; }

        IList<IToken> Tokens { get; }

        ITextSnapshotReader GetReader(int offset);
    }
}
