/*
 * Lap storage. Laps are added, deleted and updated, read by session key or grouped by session id,
 * and checked for duplicates.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    internal interface ILapDal
    {
        int Add(Lap lap);
        void Add(IEnumerable<Lap> laps);

        void Delete(Lap lap);

        IList<Lap> GetLaps(SessionKey sessionKey);

        Dictionary<int, List<Lap>> GetLaps(List<int> sessionIds);

        bool IsDuplicateLap(Lap lap);

        void Update(Lap lap);
    }
}
