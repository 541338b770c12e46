/*
 * Per-session lap repository that can also update a lap in place.
 */
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    internal interface ILapRepository : IItemRepository<Lap>
    {
        void Update(Lap lap);
    }
}
