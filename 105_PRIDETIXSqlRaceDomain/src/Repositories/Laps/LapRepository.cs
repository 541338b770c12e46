using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    /// <summary>
    /// Stores the laps of a session in its database through the lap data access of the session's
    /// schema. Each lap is given the session's id before it is written.
    /// </summary>
    internal class LapRepository : ILapRepository
    {
        private readonly ISessionContext sessionContext;

        public LapRepository(ISessionContext sessionContext)
        {
            this.sessionContext = sessionContext;
        }

        public void Add(IEnumerable<Lap> items)
        {
            var laps = new List<Lap>(items);
            laps.ForEach(SetSession);
            Dal().Add(laps);
        }

        public void Add(Lap item)
        {
            SetSession(item);
            Dal().Add(item);
        }

        public void Remove(Lap item)
        {
            Dal().Delete(item);
        }

        public void Remove(List<Lap> items)
        {
            var dal = Dal();
            items.ForEach(dal.Delete);
        }

        public void Update(Lap lap)
        {
            SetSession(lap);
            Dal().Update(lap);
        }

        private void SetSession(Lap lap)
        {
            lap.SessionId = sessionContext.SessionId;
            lap.SessionKey = sessionContext.SessionKey;
        }

        private ILapDal Dal()
        {
            return DataAccessFactory.GetInstance<ILapDal>(sessionContext);
        }
    }
}
