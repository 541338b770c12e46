/*
 * Generic item storage. It adds and removes items, reads them for one or many session ids, handles
 * SessionDataItem binary data, and swaps removed items for added ones in a single Replace call.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Items
{
    internal interface IItemsDal<T> where T : class
    {
        void Add(T item);

        void Add(IEnumerable<T> items);

        void Remove(T item);

        IList<T> GetItems(int sessionId);

        byte[] GetBinaryData(SessionDataItem item);

        void DeleteBinaryData(SessionDataItem item);

        IList<T> GetItems(List<int> sessionIds);

        void Replace(int sesionId, List<SessionDataItem> removeItems, List<SessionDataItem> addItems);
    }
}
