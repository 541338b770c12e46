using System.IO;

namespace ZenteRix.Api
{
    /// <summary>
    /// Owns the stream: disposing the adapter disposes it.
    /// </summary>
    internal sealed class FileStreamAdapter : IFileStreamAdapter
    {
        public FileStreamAdapter(FileStream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
