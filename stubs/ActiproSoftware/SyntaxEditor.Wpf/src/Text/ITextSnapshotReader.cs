// Stand-in for Actipro's SyntaxEditor text framework: a reader that moves by characters and tokens over a snapshot.
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text
{
    public interface ITextSnapshotReader
    {
        ITextSnapshot Snapshot { get; }

        int Offset { get; set; }

        IToken Token { get; }

        string TokenText { get; }

        ITextSnapshotLine SnapshotLine { get; }

        TextSnapshotReaderOptions Options { get; }

        ITextBufferReader BufferReader { get; }

        bool IsAtSnapshotStart { get; }

        bool IsAtTokenStart { get; }

        char ReadCharacterReverse();

        IToken ReadToken();

        IToken ReadTokenReverse();

        bool GoToNextToken();

        bool GoToPreviousToken();

        void GoToCurrentTokenStart();

        bool GoToPreviousMatchingTokenById(int closeTokenId, int openTokenId);
    }
}
