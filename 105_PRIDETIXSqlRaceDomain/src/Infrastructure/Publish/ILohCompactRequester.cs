/*
 * Declares a single call that asks for a compaction of the large object heap.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    internal interface ILohCompactRequester
    {
        void RequestLohCompact();
    }
}
