namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache
{
    internal sealed class DisplayCacheConstants
    {
        internal const int CacheItemInitialArraySize = 2000;

        /// <summary>
        /// Cap on the boxed sample arrays: 21 × 500 = 10,500 items. The grow size is declared
        /// below, which a const may reference.
        /// </summary>
        internal const int CacheItemMaximumArraySize = CacheItemArrayGrowSize * 21; // In case the client displays thousands of pixels, stop at 21 lots of 500 array size.

        internal const int CacheItemArrayGrowSize = 500; // Grow array in chunks to avoid resizing after each single item

    }
}
