/*
 * Rents and releases arrays of a value type, and reports a pool count and a large object heap
 * count.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    public interface IGenericObjectPool<T> where T : struct
    {
        int Count();
        int LohCount();

        void Release(T[] item);

        T[] Rent(int maxLength);
    }
}
