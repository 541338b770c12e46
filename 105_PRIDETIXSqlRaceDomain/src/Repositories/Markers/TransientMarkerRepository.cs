/*
 * Marker repository that takes all its behaviour from TransientItemRepositoryBase<Marker> and
 * hands it the session context.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    internal sealed class TransientMarkerRepository : TransientItemRepositoryBase<Marker>
    {
        public TransientMarkerRepository(ISessionContext sessionContext) : base(sessionContext)
        {
        }
    }
}
