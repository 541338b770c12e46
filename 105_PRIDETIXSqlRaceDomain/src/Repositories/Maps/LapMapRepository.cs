/*
 * Lap map repository that passes every add, remove and data-point request straight to a map
 * data-access object, which it resolves once from DataAccessFactory for the session context given
 * at construction. Unlike MapRepository it does no type check, so lap maps are added and removed
 * through this class. The list overloads just loop over the single-item methods in order.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    internal class LapMapRepository : IMapRepository<LapMapBase>, ISessionSpecific
    {
        private readonly IMapDal<LapMapBase> mapDal;
        public LapMapRepository(ISessionContext sessionContext)
        {
            SessionContext = sessionContext;
            mapDal = DataAccessFactory.GetInstance<IMapDal<LapMapBase>>(SessionContext);
        }

        private ISessionContext SessionContext { get; set; }

        public void Add(IEnumerable<LapMapBase> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Add(LapMapBase map)
        {
            mapDal.Add(map);
        }

        public void Remove(LapMapBase map)
        {
            mapDal.Delete(map);
        }

        public void Remove(List<LapMapBase> items)
        {
            foreach (var item in items)
            {
                Remove(item);
            }
        }

        public void PopulateDataPoints(LapMapBase map)
        {
            mapDal.GetDataPoints(map);
        }


    }
}
