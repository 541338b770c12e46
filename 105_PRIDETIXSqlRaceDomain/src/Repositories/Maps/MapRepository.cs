/*
 * Session-level map repository that forwards adds, removes and data-point loading to a map
 * data-access object, which it resolves once from DataAccessFactory for the session context. Add
 * and Remove first reject any LapMapBase with an ArgumentException, which points callers to the
 * lap collection. The collection overloads loop over the single-item methods.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    internal class MapRepository : IMapRepository<MapBase>, ISessionSpecific
    {
        private IMapDal<MapBase> mapDal;
        public MapRepository(ISessionContext sessionContext)
        {
            SessionContext = sessionContext;
            mapDal = DataAccessFactory.GetInstance<IMapDal<MapBase>>(SessionContext);
        }

        private ISessionContext SessionContext { get; set; }

        public void Add(IEnumerable<MapBase> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Add(MapBase map)
        {
            ValidateMapType(map);
            mapDal.Add(map);
        }

        /// <summary>
        /// Runs before the DAL call in both Add and Remove, so a rejected lap map is never written
        /// or deleted. In a batch, the items before it have already been processed when it throws.
        /// </summary>
        private void ValidateMapType(MapBase map)
        {
            if (map is LapMapBase)
                // If you try to remove a lap map, it will throw an exception.
                throw new System.ArgumentException("Adding or removing lap bilinear or lap linear maps is not supported when using Session.Maps collection . Use Session.Laps.Maps collection instead.");
        }

        public void Remove(MapBase map)
        {
            ValidateMapType(map);
            mapDal.Delete(map);
        }

        public void Remove(List<MapBase> items)
        {
            foreach (var item in items)
            {
                Remove(item);
            }
        }

        /// <summary>
        /// There is no type check here, so lap maps can still have their data points loaded through
        /// this repository.
        /// </summary>
        public void PopulateDataPoints(MapBase map)
        {
            mapDal.GetDataPoints(map);
        }
    }
}
