using System;
using System.Collections.Generic;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// Orders property-grid categories by the given rank; categories without a rank come after, by name.
    /// </summary>
    public sealed class OrderedCategorySortComparer : ISortComparer
    {
        private readonly Dictionary<string, int> orderedCategories;

        public OrderedCategorySortComparer(Dictionary<string, int> orderedCategories)
        {
            this.orderedCategories = orderedCategories;
        }

        /// <summary>
        /// Ranked categories come first, in ascending rank, and unranked ones follow in culture
        /// order. With ranks {"General": 0, "Layout": 1}, "Layout" sorts before "Axis" because it
        /// has a rank, and "Axis" sorts before "Zoom" by name.
        /// </summary>
        public int Compare(string x, string y)
        {
            var xRank = 0;
            var yRank = 0;
            // The null check is needed because Dictionary.TryGetValue throws on a null key. A null
            // category therefore counts as unranked.
            var xRanked = x != null && orderedCategories.TryGetValue(x, out xRank);
            var yRanked = y != null && orderedCategories.TryGetValue(y, out yRank);
            if (xRanked && yRanked)
            {
                return xRank.CompareTo(yRank);
            }

            if (xRanked != yRanked)
            {
                return xRanked ? -1 : 1;
            }

            // Both categories are unranked here. string.Compare puts a null before any string.
            return string.Compare(x, y, StringComparison.CurrentCulture);
        }
    }
}
