/*
 * Carries the item an action was requested for, passed from the browser controller and re-raised
 * by the parameter view model; the item is fixed at construction.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    public sealed class BrowserGroupItemActionRequestedEventArgs
    {
        #region Constructors

        public BrowserGroupItemActionRequestedEventArgs([NotNull] IBrowserGroupItem browserGroupItem)
        {
            BrowserGroupItem = browserGroupItem;
        }

        #endregion

        #region Properties

        public IBrowserGroupItem BrowserGroupItem { get; }

        #endregion
    }
}
