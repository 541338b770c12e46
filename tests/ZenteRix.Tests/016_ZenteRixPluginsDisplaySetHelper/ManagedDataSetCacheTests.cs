using Xunit;
using ZenteRix.Plugins.DisplaySetHelper.Data;

namespace ZenteRix.Tests.P016
{
    public class ManagedDataSetCacheTests
    {
        [Fact]
        public void ReleasedDataSetIsHandedOutAgainAndGrownToTheRequestedSize()
        {
            var cache = new ManagedDataSetCache();
            var first = (ManagedRefCountedDataSet)cache.GetManagedDataSet(10);
            // The returned reference marks the set as in use until it is disposed.
            var reference = first.AddRef();

            // Still referenced: the cache makes a new data set.
            Assert.NotSame(first, cache.GetManagedDataSet(10));

            reference.Dispose();
            Assert.True(first.IsReleased);

            // A released set is reused even for a larger request, and its arrays grow to at least
            // the new size.
            var reused = cache.GetManagedDataSet(20);
            Assert.Same(first, reused);
            Assert.False(first.IsReleased);
            Assert.True(reused.XValues.Length >= 20);
        }
    }
}
