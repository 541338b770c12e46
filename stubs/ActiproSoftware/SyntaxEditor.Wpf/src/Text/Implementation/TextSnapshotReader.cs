// Stand-in for Actipro's SyntaxEditor text framework: the snapshot reader, moving over the snapshot's tokens (the token at an offset is the one that holds it).
using System.Linq;
using ActiproSoftware.Text.Lexing;

namespace ActiproSoftware.Text.Implementation
{
    public class TextSnapshotReader : ITextSnapshotReader
    {
        public TextSnapshotReader(ITextSnapshot snapshot, int offset)
        {
            Snapshot = snapshot;
            Offset = offset;
        }

        public ITextSnapshot Snapshot { get; }

        public int Offset { get; set; }

        public TextSnapshotReaderOptions Options { get; } = new TextSnapshotReaderOptions();

        public IToken Token => TokenAt(Offset);

        public string TokenText => Token == null ? null : Snapshot.Text.Substring(Token.StartOffset, Token.Length);

        public ITextSnapshotLine SnapshotLine => Snapshot.Lines.Last(l => l.StartOffset <= Offset);

        public ITextBufferReader BufferReader => new TextBufferReader(Snapshot.Text, Offset);

        public bool IsAtSnapshotStart => Offset <= 0;

        public bool IsAtTokenStart => Token != null && Token.StartOffset == Offset;

        public char ReadCharacterReverse()
        {
            if (Offset <= 0)
                return '\0';
            Offset--;
            return Snapshot.Text[Offset];
        }

        public IToken ReadToken()
        {
            var token = Token;
            if (token != null)
                Offset = token.EndOffset;
            return token;
        }

        public IToken ReadTokenReverse()
        {
            if (Offset <= 0)
                return null;
            var token = TokenAt(Offset - 1);
            if (token != null)
                Offset = token.StartOffset;
            return token;
        }

        public bool GoToNextToken()
        {
            var token = Token;
            if (token == null || token.EndOffset >= Snapshot.Length)
                return false;
            Offset = token.EndOffset;
            return true;
        }

        public bool GoToPreviousToken()
        {
            var token = Token;
            int start = token?.StartOffset ?? Offset;
            if (start <= 0)
                return false;
            Offset = TokenAt(start - 1).StartOffset;
            return true;
        }

        public void GoToCurrentTokenStart()
        {
            if (Token != null)
                Offset = Token.StartOffset;
        }

        /// <summary>From the close token the reader is on, back to the open token that matches it; the reader stays put when there is none.</summary>
        public bool GoToPreviousMatchingTokenById(int closeTokenId, int openTokenId)
        {
            int start = Offset;
            int depth = 0;
            do
            {
                int id = Token?.Id ?? -1;
                if (id == closeTokenId)
                    depth++;
                else if (id == openTokenId && --depth == 0)
                    return true;
            }
            while (GoToPreviousToken());
            Offset = start;
            return false;
        }

        private IToken TokenAt(int offset)
        {
            var tokens = Snapshot.Tokens;
            if (tokens.Count == 0)
                return null;
            if (offset >= Snapshot.Length)
                return null;
            int low = 0, high = tokens.Count - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                if (tokens[mid].EndOffset <= offset)
                    low = mid + 1;
                else if (tokens[mid].StartOffset > offset)
                    high = mid - 1;
                else
                    return tokens[mid];
            }
            return null;
        }
    }
}
