/*
 * Represents a favourite that stores a named search expression, which both the constructor and the
 * setter can replace.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Search;

namespace ZenteRix.Plugins.SessionBrowser.Model.Filter
{
    public class FilterFavouriteItem : FavouriteItem
    {
        public FilterFavouriteItem(string name, Expression query): base(name)
        {
            Name = name;
            Query = query;
        }

        public Expression Query { get; set; }
    }
}
