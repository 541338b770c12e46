/*
 * Base class for favourite entries, carrying a settable display name and a selection flag.
 */
namespace ZenteRix.Plugins.SessionBrowser.Model
{
    public abstract class FavouriteItem
    {
        protected FavouriteItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public bool IsSelected { get; set; }
    }
}
