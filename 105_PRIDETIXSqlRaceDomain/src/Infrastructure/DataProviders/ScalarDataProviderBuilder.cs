using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.ScalarData;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

/// <summary>
/// Makes the scalar data provider of a session: empty for a new session, or with the stores of
/// the definitions saved for a session that is loaded again.
/// </summary>
internal class ScalarDataProviderBuilder
{
    private readonly Session session;
    private readonly IChannelDataStreamRepository channelDataStreamRepository;
    private readonly IMemoryManager memoryManager;
    private readonly IScalarDataDefinitionRepository definitionRepository;

    public ScalarDataProviderBuilder(Session session, IChannelDataStreamRepository channelDataStreamRepository, IMemoryManager memoryManager, IScalarDataDefinitionRepository definitionRepository)
    {
        this.session = session;
        this.channelDataStreamRepository = channelDataStreamRepository;
        this.memoryManager = memoryManager;
        this.definitionRepository = definitionRepository;
    }

    public ScalarDataProvider Build()
    {
        // Each Build makes a new cache, so two providers never share one.
        var scalarDataCache = new ScalarDataCache(session, channelDataStreamRepository, definitionRepository, memoryManager);
        return new ScalarDataProvider(scalarDataCache, session);
    }

    public ScalarDataProvider Rebuild()
    {
        var scalarDataProvider = Build();
        // One store is made per saved definition, so values saved before can be read without being
        // added again.
        var definitions = definitionRepository.GetBySessionId(session.Id);
        var stores = definitions.Select(definition => (IScalarDataStore)new ScalarDataStore(session, definition.Key, definition.Value, memoryManager, channelDataStreamRepository));
        // Select is lazy; the stores are only made when SetScalarData enumerates them.
        scalarDataProvider.ScalarDataCache.SetScalarData(stores);
        return scalarDataProvider;
    }
}
