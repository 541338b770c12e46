using System.IO;

namespace ZenteRix.Api
{
    internal sealed class FileSystemInfoAdapter : IFileSystemInfoAdapter
    {
        public FileSystemInfoAdapter(FileSystemInfo info)
        {
            // Keeps only the full path, read once when the adapter is built.
            Path = info.FullName;
        }

        public string Path { get; }
    }
}
