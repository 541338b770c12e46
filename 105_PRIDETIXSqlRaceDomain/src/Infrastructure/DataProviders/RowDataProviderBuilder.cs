/*
 * Assembles a row data provider for a session from the repositories and memory manager it is
 * given. Build wires a fresh cache to a new provider. Rebuild does the same, then turns each row
 * definition stored for the session into a store and loads them all into that cache.
 */
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.SlowRowData;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal class RowDataProviderBuilder
{
    private readonly IChannelDataStreamRepository channelDataStreamRepository;
    private readonly IRowDefinitionRepository definitionRepository;
    private readonly IMemoryManager memoryManager;
    private readonly Session session;

    public RowDataProviderBuilder(Session session, IChannelDataStreamRepository channelDataStreamRepository, IMemoryManager memoryManager,
                                  IRowDefinitionRepository definitionRepository)
    {
        this.session = session;
        this.channelDataStreamRepository = channelDataStreamRepository;
        this.memoryManager = memoryManager;
        this.definitionRepository = definitionRepository;
    }

    /// <summary>
    /// Every call creates its own cache, so providers from separate calls share no cached rows.
    /// </summary>
    public RowDataProvider Build()
    {
        var rowDataCache = new RowDataCache(this.session, this.channelDataStreamRepository, this.definitionRepository, this.memoryManager, this.session.RowDataCacheCounters);

        var rowDataProvider = new RowDataProvider(rowDataCache, this.session);

        return rowDataProvider;
    }

    public RowDataProvider Rebuild()
    {
        var rowDataProvider = Build();

        var rowDataDefinitions = this.definitionRepository.GetBySessionId(this.session.Id);
        // A store is marked in-memory when any cell of its definition has InMemory set. Select is
        // deferred, so the stores are created only when SetRowData enumerates the sequence.
        var rowDataStores = rowDataDefinitions.Select(rowDataDefinition => new RowDataStoreEx(this.session, 
            rowDataDefinition.Key, rowDataDefinition.Value, this.memoryManager, this.channelDataStreamRepository, 
            rowDataDefinition.Value.RowDataCells.Any(x => x.InMemory)));

        rowDataProvider.RowDataCache.SetRowData(rowDataStores);


        return rowDataProvider;
    }
}
