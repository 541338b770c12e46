/*
 * Exposes favourites; covariant T lets a FilterFavouriteItem provider serve as a FavouriteItem
 * one.
 */
using System.Collections.Generic;
using ZenteRix.Plugins.SessionBrowser.Model;

namespace ZenteRix.Plugins.SessionBrowser.Controllers
{
    public interface IFavouriteItemProvider<out T>
        where T : FavouriteItem
    {
        IEnumerable<T> Favourites { get; }
    }
}
