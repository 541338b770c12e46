/*
 * Marker repository that persists markers through an IMarkerDal, which it fetches from
 * DataAccessFactory for the stored session context on every Add or Remove call. Markers flagged
 * IsTransient are skipped silently, so only non-transient markers reach storage. The collection
 * overloads loop over the single-item methods.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    internal class MarkerRepository : IItemRepository<Marker>, ISessionSpecific
    {
        public MarkerRepository(ISessionContext sessionContext)
        {
            SessionContext = sessionContext;
        }

        private ISessionContext SessionContext { get; set; }

        public void Add(IEnumerable<Marker> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Add(Marker item)
        {
            // A transient marker causes no call and no error, so it is never given a key by an
            // insert.
            if (!item.IsTransient)
            {
                var markerDal = DataAccessFactory.GetInstance<IMarkerDal>(SessionContext);
                markerDal.Add(item);
            }
        }

        public void Remove(Marker item)
        {
            if (!item.IsTransient)
            {
                var markerDal = DataAccessFactory.GetInstance<IMarkerDal>(SessionContext);
                markerDal.Delete(item);
            }
        }

        public void Remove(List<Marker> items)
        {
            foreach (var item in items)
            {
                Remove(item);
            }
        }
    }
}
