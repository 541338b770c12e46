/*
 * Declares the operations that assign, populate, clear, flush and release cached storage for
 * parts, per session, together with the slot time ranges, sizes, minimum sample capacity and part
 * expiry they work with.
 */
using Autofac.Features.OwnedInstances;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IMemoryManager
    {
        long DefaultRowDataSlotTimeRange { get; }
        long DefaultSlotTimeRange { get; }
        int MaximumSlotSize { get; }
        int MinimumSampleCapacity { get; }
        int PartExpiryInMilliseconds { get; }

        void AssignStorageForPart(IPartBase part);

        void ClearSlotsForSession(ISessionContext sessionContextKey);

        void ClearSlotsForParts(ISessionContext sessionContext, IEnumerable<IPartBase> parts);

        void EndSession(ISessionContext sessionContext);

        void FlushAndReleaseSessionData(ISessionContext sessionContext);

        /// <summary>
        /// Returns a Task a caller can await, while the release variant returns nothing; the
        /// session context selects which data is flushed.
        /// </summary>
        Task FlushAndRetainSessionData(ISessionContext sessionContext);

        void PopulatePartFromStorage(IPartBase part);

        void PopulatePartsFromStorage(ISessionContext sessionContext, IReadOnlyList<IPartBase> parts);

        /// <summary>
        /// Takes the repository as an Autofac Owned instance, so the receiver holds the lifetime
        /// scope of that repository and is the one to dispose of it.
        /// </summary>
        void RegisterDatastreamRepository(Session session, Owned<IChannelDataStreamRepository> repository);

        void SetCapacityOfCache(int maximumCacheSize);
    }
}
