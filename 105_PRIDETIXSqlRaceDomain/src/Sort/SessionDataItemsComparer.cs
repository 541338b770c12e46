/*
 * Orders session summaries by the string value of one named session data item, ascending or
 * descending; Unspecified makes every pair equal. Items come from the summary's Items, or, when
 * that is null and the object is a SessionSummary, from FetchSessionDataItems. A summary lacking a
 * string item of that name sorts before one that has it in ascending order and after it in
 * descending order.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Sort
{
    internal class SessionDataItemsComparer : IComparer<ISessionSummary>
    {
        private readonly string itemName;
        private readonly SortOrder sortOrder;

        public SessionDataItemsComparer(string itemName, SortOrder sortOrder)
        {
            this.itemName = itemName;
            this.sortOrder = sortOrder;
        }

        public int Compare(ISessionSummary sessionSummary1, ISessionSummary sessionSummary2)
        {
            if (sortOrder == SortOrder.Unspecified)
            {
                return 0;
            }

            // When Items is null, a concrete SessionSummary fetches its items; a null summary or
            // another implementation yields null, which is treated as having no item.
            var sessionDataItemsForSession1 =
                sessionSummary1?.Items ?? (sessionSummary1 as SessionSummary)?.FetchSessionDataItems();

            var sessionDataItemsForSession2 =
                sessionSummary2?.Items ?? (sessionSummary2 as SessionSummary)?.FetchSessionDataItems();
            
            // Only the first item whose name matches and whose value is a string counts; a
            // matching item with a non-string value is ignored as if absent.
            var itemToCompareFromSession1 = sessionDataItemsForSession1?.FirstOrDefault(x => x.Name == itemName && x.Value is string);
            
            var itemToCompareFromSession2 = sessionDataItemsForSession2?.FirstOrDefault(x => x.Name == itemName && x.Value is string);
            
            if (itemToCompareFromSession1 == null && itemToCompareFromSession2 == null)
            {
                return 0;
            }

            if(itemToCompareFromSession1 != null && itemToCompareFromSession2 == null)
            {
                return sortOrder == SortOrder.Ascending ? 1 : -1;
            }

            if (itemToCompareFromSession1 == null)
            {
                return sortOrder == SortOrder.Ascending ? -1 : 1;
            }

            // Descending order swaps the arguments instead of negating the result, using
            // current-culture rules; e.g. "a" against "b" gives a negative value when ascending
            // and a positive one when descending.
            return sortOrder == SortOrder.Ascending 
                ? string.Compare((string)itemToCompareFromSession1.Value, (string)itemToCompareFromSession2.Value, System.StringComparison.CurrentCulture)
                : string.Compare((string)itemToCompareFromSession2.Value, (string)itemToCompareFromSession1.Value, System.StringComparison.CurrentCulture);
        }
    }
}
