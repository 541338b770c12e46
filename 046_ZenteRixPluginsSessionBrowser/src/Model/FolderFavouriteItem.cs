/*
 * Represents a favourite that stores a path string alongside the inherited name and selection
 * flag.
 */
namespace ZenteRix.Plugins.SessionBrowser.Model
{
    using ZenteRix.Api.Core.Presentation;

    public class FolderFavouriteItem : FavouriteItem
    {
        public FolderFavouriteItem(string name, string path) : base(name)
        {
            Name = name;
            Path = path;
        }

        public string Path { get; set; }

    }
}
