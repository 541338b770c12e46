/*
 * Stores markers per session: add, delete, and list by session id.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Interfaces
{
    internal interface IMarkerDal
    {
        int Add(Marker item);
        void Delete(Marker item);

        IList<Marker> GetItems(int sessionId);
    }
}
