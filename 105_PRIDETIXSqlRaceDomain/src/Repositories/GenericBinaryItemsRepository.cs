/*
 * Forwards each add, remove and binary-data request for items of type T to the IItemsDal<T> that
 * DataAccessFactory returns for the stored session context. The DAL is looked up again on every
 * call rather than kept in a field. The repository holds no items itself, so all item state sits
 * behind the DAL.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories
{
    internal class GenericBinaryItemsRepository<T> : IBinaryItemRepository<T> where T : SessionDataItem
    {
        public GenericBinaryItemsRepository(ISessionContext sessionContext)
        {
            SessionContext = sessionContext;
        }

        private ISessionContext SessionContext { get; set; }

        public void Add(T item)
        {
            DataAccessFactory.GetInstance<IItemsDal<T>>(SessionContext).Add(item);
        }

        public void Add(IEnumerable<T> items)
        {
            DataAccessFactory.GetInstance<IItemsDal<T>>(SessionContext).Add(items);
        }

        public void Remove(T item)
        {
            DataAccessFactory.GetInstance<IItemsDal<T>>(SessionContext).Remove(item);
        }

        public void Remove(List<T> items)
        {
            // Each item is removed with its own DAL call, so if one call throws, the items before
            // it stay removed.
            foreach (var item in items)
            {
                Remove(item);
            }
        }

        public byte[] GetBinaryData(T item)
        {
            // An item with no BinaryDataGuid gets a new empty array without any DAL lookup.
            return !item.BinaryDataGuid.HasValue ? new byte[0] : DataAccessFactory.GetInstance<IItemsDal<T>>(SessionContext).GetBinaryData(item);
        }
    }
}
