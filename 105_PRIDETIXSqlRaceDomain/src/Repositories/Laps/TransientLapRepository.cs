using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    /// <summary>
    /// The laps of a session kept only in memory (a transient store, such as a mounted session).
    /// </summary>
    internal sealed class TransientLapRepository : TransientItemRepositoryBase<Lap>, ILapRepository
    {
        public TransientLapRepository(ISessionContext sessionContext) : base(sessionContext)
        {
        }

        /// <summary>
        /// The stored lap equal to the given one takes its place; a lap not stored yet is added.
        /// </summary>
        public void Update(Lap lap)
        {
            lock (SyncRoot)
            {
                var index = Items.IndexOf(lap);
                if (index >= 0)
                {
                    Items[index] = lap;
                }
                else
                {
                    Items.Add(lap);
                }
            }
        }
    }
}
