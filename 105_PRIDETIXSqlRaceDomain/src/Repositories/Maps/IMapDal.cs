/*
 * Generic map storage per session, where a map's data points are filled in by a separate call.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    internal interface IMapDal<T> where T : class
    {
        int Add(T map);
        void Delete(T map);

        IList<T> GetMaps(int sessionId);

        void GetDataPoints(T map);
    }
}
