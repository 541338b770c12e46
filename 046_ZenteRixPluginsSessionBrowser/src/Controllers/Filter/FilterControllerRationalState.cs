/*
 * Holds what the filter controller saves and restores: explicit group names, favourites and the
 * current filter expression.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api.Search;
using ZenteRix.Plugins.SessionBrowser.Model.Filter;


namespace ZenteRix.Plugins.SessionBrowser.Controllers.Filter
{
    public class FilterControllerRationalState
    {
        public List<String> ExplicitGroups;
        public List<FilterFavouriteItem> Favourites;
        public Expression FilterExpression;
    }
}
