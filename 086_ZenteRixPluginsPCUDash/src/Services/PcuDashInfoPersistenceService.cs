/*
 * Loads every PcuDashInfo once, at construction, through the serializer resolved from the
 * component resolver. It keys them by DisplayName in a concurrent dictionary and serves lookups by
 * name or as a list sorted by Order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CDSimClient.Interop.Interfaces;
using CDSimClient.Interop.Pcu;
using ZenteRix.Api;
using ZenteRix.Plugins.PCUDash.Interfaces;

namespace ZenteRix.Plugins.PCUDash.Services;

internal class PcuDashInfoPersistenceService : IPcuDashInfoPersistenceService
{
    private readonly ConcurrentDictionary<string, PcuDashInfo> store;

    public PcuDashInfoPersistenceService(IComponentResolver componentResolver)
    {
        var pcuDashInfos = componentResolver.Resolve<IPcuDashInfoSerializer>().LoadPcuDashInfos();
        // ToDictionary throws if two entries share a DisplayName, so names must be unique for
        // construction to succeed.
        this.store = new ConcurrentDictionary<string, PcuDashInfo>(pcuDashInfos.PcuDashInfosList.ToDictionary(info => info.DisplayName));
    }

    public PcuDashInfo Get(string displayName)
    {
        // A missing name leaves the out value at its default, which is returned instead of
        // throwing.
        this.store.TryGetValue(displayName, out var pcuDashInfo);
        return pcuDashInfo;
    }

    public IReadOnlyList<PcuDashInfo> Get()
    {
        return this.store.Values.OrderBy(x => x.Order).ToList();
    }
}
