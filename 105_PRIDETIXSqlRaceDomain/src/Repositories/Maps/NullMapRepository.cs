/*
 * Map repository whose every member throws NotSupportedException. Any add, remove or data-point
 * request on it fails at once, and no data-access object is ever resolved.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{

    internal sealed class NullMapRepository : IMapRepository<MapBase>, ISessionSpecific
    {
        /// <summary>
        /// The session context is ignored; it is taken only so the constructor has the same shape
        /// as MapRepository's.
        /// </summary>
        public NullMapRepository(ISessionContext sessionContext)
        {
        }

        public void Add(IEnumerable<MapBase> items)
        {
            throw new NotSupportedException();
        }

        public void Add(MapBase item)
        {
            throw new NotSupportedException();
        }

        public void Remove(MapBase item)
        {
            throw new NotSupportedException();
        }

        public void Remove(List<MapBase> items)
        {
            throw new NotSupportedException();
        }

        public void PopulateDataPoints(MapBase map)
        {
            throw new NotSupportedException();
        }


    }
}
