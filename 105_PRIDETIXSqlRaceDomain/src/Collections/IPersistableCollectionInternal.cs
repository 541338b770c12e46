/*
 * Extends the persistable collection with the single-item operations AddNoRepository and
 * RemoveNoRepository.
 */
namespace PRIDETIX.SqlRace.Domain.Collections
{
    internal interface IPersistableCollectionInternal<T> : IPersistableCollection<T>
        where T : EntityBase
    {
        void AddNoRepository(T item);
        void RemoveNoRepository(T item);
    }
}
