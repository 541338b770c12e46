/*
 * Filters browser items against search text and returns them ranked. Search puts each item in a
 * primary bucket when its name matches or a secondary bucket when only its description does,
 * recording its source index and name length. OrderResults emits primary before secondary, each by
 * name length then name, stopping once the optional maximum is reached. Text containing '*' is
 * matched as a wildcard pattern, other text as a plain substring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;

namespace ZenteRix.Plugins.GroupedBrowser.Services
{
    internal sealed class BrowserGrouptemFilterService : IBrowserGrouptemFilterService
    {
        #region IBrowserGrouptemFilterService Members

        /// <summary>
        /// A maximumResult of -1 means no limit. Both the search text and the item fields are
        /// lower-cased, so matching ignores case; an empty source yields an empty list.
        /// </summary>
        public IReadOnlyList<IBrowserGroupItem> Search(IReadOnlyList<IBrowserGroupItem> source,
                                                       string searchText,
                                                       int maximumResult = -1)
        {
            searchText = searchText.ToLower();

            SearchResult result = new SearchResult();

            // Position in source; the buckets store it so OrderResults can read items back by
            // position.
            int index = 0;

            // check each node
            if (IsWildCardSearch(searchText))
            {
                WildcardPattern searchPattern = CreateWildcardPattern(searchText);

                foreach (IBrowserGroupItem browserGroupItem in source)
                {
                    // An item lands in at most one bucket: a name match wins and the description
                    // is then not tested.
                    if (searchPattern.IsMatch(browserGroupItem.Name.ToLowerInvariant()))
                    {
                        result.Primary.Add(index, browserGroupItem.Name.Length);
                    }
                    else if (searchPattern.IsMatch(browserGroupItem.Description.ToLowerInvariant()))
                    {
                        result.Secondary.Add(index, browserGroupItem.Name.Length);
                    }

                    ++index;
                }
            }
            else
            {
                foreach (IBrowserGroupItem browserGroupItem in source)
                {
                    if (browserGroupItem.Name.ToLowerInvariant().Contains(searchText))
                    {
                        result.Primary.Add(index, browserGroupItem.Name.Length);
                    }
                    else if (browserGroupItem.Description.ToLowerInvariant().Contains(searchText))
                    {
                        result.Secondary.Add(index, browserGroupItem.Name.Length);
                    }

                    ++index;
                }
            }

            return OrderResults(result, source, maximumResult);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pads the text with '*' on each side unless already there, so the pattern matches
        /// anywhere. Example: "ab*c" becomes "*ab*c*", which matches "xxabyycz".
        /// </summary>
        private WildcardPattern CreateWildcardPattern(string searchText)
        {
            if (!searchText.StartsWith("*", StringComparison.Ordinal))
            {
                searchText = searchText.Insert(0, "*");
            }
            if (!searchText.EndsWith("*", StringComparison.Ordinal))
            {
                searchText += "*";
            }

            return new WildcardPattern(searchText);
        }

        /// <summary>
        /// Only '*' selects wildcard mode; text with other wildcard characters but no '*' is
        /// matched as a literal substring.
        /// </summary>
        private bool IsWildCardSearch(string searchText)
        {
            return searchText.Contains("*");
        }

        /// <summary>
        /// -1 disables the limit; any other value stops once the running count is at or above it.
        /// </summary>
        private bool MaximumResultCountReached(int itemCount,
                                               int maximumResults)
        {
            return maximumResults != -1 && itemCount >= maximumResults;
        }

        /// <summary>
        /// Groups each bucket by name length ascending, sorts each group by name and appends whole
        /// groups. The limit is checked only after a full group, so the result can exceed it.
        /// Example: maximum 3, primary lengths 4 (two items) and 5 (two items): the count is 2
        /// after the first group and 4 after the second, which reaches 3, so four items return and
        /// no secondary items are read.
        /// </summary>
        private IReadOnlyList<IBrowserGroupItem> OrderResults(SearchResult searchResults,
                                                              IReadOnlyList<IBrowserGroupItem> source,
                                                              int maximumResults)
        {
            List<IBrowserGroupItem> items = new List<IBrowserGroupItem>();
            List<IBrowserGroupItem> itemsWithBiggestWeight = new List<IBrowserGroupItem>();

            int itemCount = 0;

            foreach (IGrouping<int, KeyValuePair<int, int>> nameLengthGroup in searchResults.Primary
                                                                                    .GroupBy(key => key.Value)
                                                                                    .OrderBy(x => x.Key))
            {
                // scan the foreach name length group
                itemsWithBiggestWeight.Clear();
                foreach (KeyValuePair<int, int> itemResult in nameLengthGroup)
                {
                    IBrowserGroupItem item = source[itemResult.Key];
                    itemsWithBiggestWeight.Add(item);
                }

                IOrderedEnumerable<IBrowserGroupItem> sortedItems = itemsWithBiggestWeight.OrderBy(x => x.Name);

                items.AddRange(sortedItems);

                itemCount += itemsWithBiggestWeight.Count;

                // check for max results
                if (MaximumResultCountReached(itemCount, maximumResults))
                {
                    return items;
                }
            }

            // Description-only matches follow all name matches; itemCount carries over from the
            // primary loop, so the limit covers both buckets together.
            foreach (IGrouping<int, KeyValuePair<int, int>> nameLengthGroup in searchResults.Secondary
                                                                                    .GroupBy(key => key.Value)
                                                                                    .OrderBy(x => x.Key))
            {
                // scan the foreach name length group
                itemsWithBiggestWeight.Clear();
                foreach (KeyValuePair<int, int> itemResult in nameLengthGroup)
                {
                    IBrowserGroupItem item = source[itemResult.Key];
                    itemsWithBiggestWeight.Add(item);
                }

                IOrderedEnumerable<IBrowserGroupItem> sortedItems = itemsWithBiggestWeight.OrderBy(x => x.Name);

                items.AddRange(sortedItems);

                itemCount += itemsWithBiggestWeight.Count;

                // check for max results
                if (MaximumResultCountReached(itemCount, maximumResults))
                {
                    return items;
                }
            }

            return items;
        }

        #endregion
    }
}
