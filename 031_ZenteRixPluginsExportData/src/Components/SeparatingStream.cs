/*
 * StreamWriter that puts the separator char between consecutive strings on a line and resets at
 * each WriteLine, so callers can write cells without tracking columns. With ',' as the separator,
 * Write("a"), Write("b"), WriteLine() gives a,b and a line break.
 */
using System.IO;

namespace ZenteRix.Plugins.ExportData.Components
{
    internal class SeparatingStream : StreamWriter
    {
        private readonly char separator;
        private bool isLineStarted;

        public SeparatingStream(Stream stream, char separator)
            : base(stream)
        {
            this.separator = separator;
        }

        public override void Write(string s)
        {
            if (isLineStarted)
            {
                // The char overload is not overridden, so writing the separator neither recurses
                // nor changes the flag.
                base.Write(separator);
            }

            base.Write(s);
            isLineStarted = true;
        }

        public override void WriteLine()
        {
            base.WriteLine();
            isLineStarted = false;
        }
    }
}
