/*
 * Lap map repository whose every member throws NotSupportedException. Any add, remove or
 * data-point request on it fails at once, and nothing reaches storage or a data-access object.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{

    internal sealed class NullLapMapRepository : IMapRepository<LapMapBase>, ISessionSpecific
    {
        /// <summary>
        /// The session context is accepted and discarded, which gives the same constructor shape as
        /// LapMapRepository. No state is kept.
        /// </summary>
        public NullLapMapRepository(ISessionContext sessionContext)
        {
        }

        public void Add(IEnumerable<LapMapBase> items)
        {
            throw new NotSupportedException();
        }

        public void Add(LapMapBase item)
        {
            throw new NotSupportedException();
        }

        public void Remove(LapMapBase item)
        {
            throw new NotSupportedException();
        }

        public void Remove(List<LapMapBase> items)
        {
            throw new NotSupportedException();
        }

        public void PopulateDataPoints(LapMapBase map)
        {
            throw new NotSupportedException();
        }


    }
}
