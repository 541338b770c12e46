/*
 * Declares a cache that turns SessionEventItem records into row view models, one at a time or in
 * batches, both asynchronously. It returns sorted items along with the item to select, lists
 * recently added rows, and takes font and per-priority background updates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenteRix.Api.Data.Events;
using ZenteRix.Plugins.EventDisplay.Interfaces;

namespace ZenteRix.Plugins.EventDisplay.Models
{
    interface IEventDataItemCache
    {
        Task<IEventDataItemViewModel> Add(SessionEventItem sessionEventItem);

        Task<List<IEventDataItemViewModel>> AddItems(List<SessionEventItem> sessionEventItems);

        CacheReturnValues GetSortedItemsAndItemToSelect();

        void Clear();

        int Count { get; }

        void UpdateFontSize(int textFontSize);
        void UpdateFontFamily(string textFontFamily);

        void UpdateBackgroundColor(EventPriority eventPriority, bool value);

        List<IEventDataItemViewModel> GetRecentlyAddedItems();
    }
}
