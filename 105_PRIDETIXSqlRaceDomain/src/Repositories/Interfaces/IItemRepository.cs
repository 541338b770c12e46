/*
 * Per-session repository contracts. IItemCollectionRepository only adds items in bulk.
 * IItemRepository adds and removes single items or batches, and only for reference types.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Interfaces
{

    internal interface IItemCollectionRepository<T> : ISessionSpecific
    {
        void Add(IEnumerable<T> items);
    }

    internal interface IItemRepository<T> : ISessionSpecific where T : class
    {
        void Add(IEnumerable<T> items);
        void Add(T item);
        void Remove(T item);
        void Remove(List<T> items);
    }
}
