namespace ZenteRix.Api
{
    /// <summary>
    /// A file or folder found on disk.
    /// </summary>
    public interface IFileSystemInfoAdapter
    {
        string Path { get; }
    }
}
