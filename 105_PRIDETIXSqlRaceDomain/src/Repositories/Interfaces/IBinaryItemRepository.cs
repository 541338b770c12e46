/*
 * Session item repository that can also return the raw bytes held for an item.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Interfaces
{
    internal interface IBinaryItemRepository<T> : ISessionSpecific, IItemRepository<T> where T : class
    {
        Byte[] GetBinaryData(T item);
    }
}
