using ZenteRix.Api.Model;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A page and the file it is exported to.
    /// </summary>
    public sealed class ExportPageData
    {
        public ExportPageData(string path, Page page)
        {
            Path = path;
            Page = page;
        }

        public string Path { get; }

        public Page Page { get; }
    }
}
