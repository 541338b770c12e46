/*
 * Map repository whose map data points are populated by a separate call.
 */
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    internal interface IMapRepository<T> : IItemRepository<T> where T : class
    {
        void PopulateDataPoints(T map);
    }
}
