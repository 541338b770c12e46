using System.IO;
using System.Text;

namespace ZenteRix.Api
{
    /// <summary>
    /// The reader and writer returned are the caller's to dispose.
    /// </summary>
    public interface IFileService
    {
        void WriteAllText(string path, string contents, Encoding encoding);

        bool Exists(string path);

        TextReader OpenText(string path);

        TextWriter CreateText(string path);
    }
}
