using System.IO;
using System.Text;

namespace ZenteRix.Api
{
    /// <summary>
    /// Each member forwards straight to System.IO.File, exceptions included.
    /// </summary>
    public sealed class FileService : IFileService
    {
        public void WriteAllText(string path, string contents, Encoding encoding) => File.WriteAllText(path, contents, encoding);

        public bool Exists(string path) => File.Exists(path);

        public TextReader OpenText(string path) => File.OpenText(path);

        public TextWriter CreateText(string path) => File.CreateText(path);
    }
}
