using System.IO;
using System.Text;

namespace ZenteRix.Api
{
    public sealed class FileService : IFileService
    {
        public void WriteAllText(string path, string contents, Encoding encoding) => File.WriteAllText(path, contents, encoding);
    }
}
