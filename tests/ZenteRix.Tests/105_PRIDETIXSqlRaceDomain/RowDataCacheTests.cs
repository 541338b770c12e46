using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// Row stores read back for a session may hold two definitions with the same first channel;
    /// the later one replaces the earlier one, as a definition added to a live session does.
    /// </summary>
    public class RowDataCacheTests
    {
        [Fact]
        public void SetRowDataReplacesAStoreWithTheSameFirstChannel()
        {
            var first = new RowDataStoreEx(null, new RowDataDefinition(new[] { new RowDataCell(1, 0, 4), new RowDataCell(2, 4, 4) }), null, null, false);
            var second = new RowDataStoreEx(null, new RowDataDefinition(new[] { new RowDataCell(1, 0, 4), new RowDataCell(3, 4, 4) }), null, null, false);
            using var cache = new RowDataCache(null, null, null, null, null);

            cache.SetRowData(new[] { first, second });

            Assert.Same(second, cache.GetRowDataStoreToWrite(1));
            Assert.Same(second, cache.GetRowDataStoreToRead(3));
        }
    }
}
