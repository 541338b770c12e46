using System.Collections.Generic;

namespace ZenteRix.Plugins.WebBrowser.Common
{
	/// <summary>
	/// Exposes the cached favourites to consumers.
	/// </summary>
	public interface IFavourites
	{
		IList<FavoriteItem> GetCachedFavourites();
	} // end interface IFavourites
} // end namespace
