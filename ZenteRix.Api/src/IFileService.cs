using System.Text;

namespace ZenteRix.Api
{
    public interface IFileService
    {
        void WriteAllText(string path, string contents, Encoding encoding);
    }
}
